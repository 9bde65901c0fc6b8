/*
 * Shows a presentation slide and a pointer for one activity. UpdateSlideView stores the slide list
 * and server data. Each player loop update then picks the current slide, from an auto-play timer
 * or from the stored index, and switches only when it differs from the last one shown. Slides
 * ending in .mp4 play through a MediaPlayer; other slides load as images through the loading
 * helper. A static map registers one MediaPlayer per activity id, and only that player is opened
 * or closed, while a static event shares its frames with every SlideItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Presentations.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Core.Modules.Loadings;
using SelviVio.Core.Modules.Loadings.Components;
using TMPro;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.UILib.Components.Fitting;
using RenderHeads.Media.AVProVideo;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Modules.Presentations.Components.Items
{
    public class SlideItem: MonoBehaviour, IUpdateLooped
    {
        /// <summary>
        /// Carries one video frame and its flip need from the registered player to all SlideItem
        /// instances, tagged with the activity id so receivers can filter.
        /// </summary>
        private class VideoTextureInfo
        {
            public int ActivityId { get; set; }
            public Texture Texture { get; set; }
            public bool NeedVerticalFlip { get; set; }
        }
        
        [SerializeField] private TMP_Text _textOnSlide;
        [SerializeField] private RectTransform _transformPresentation;
        [SerializeField] private RectTransform _transformPointer;
        [SerializeField] private float _pointerSmoothTime = 0.3f;
        [SerializeField] private LoadingHelperUi _loadingHelper;
        [SerializeField] private RawImageFitter _rawImageFitter;
        [SerializeField] private MediaPlayer _mediaPlayer;

        /// <summary>
        /// int.MinValue means no data yet; the ActivityId &gt;= 0 check in OnDestroy then skips map
        /// cleanup.
        /// </summary>
        private int ActivityId => Data?.ActivityId ?? int.MinValue;
        /// <summary>
        /// The first string is overlay text; when it is non-empty, StartImageSlide loads an empty
        /// url instead of the slide image.
        /// </summary>
        private string TextOnSlide => Data?.Data.StringArray.FirstOrDefault();
        /// <summary>
        /// The first int is the manual slide index and the first float is the auto-play interval;
        /// each falls back to 0 when Data is null or its array is empty.
        /// </summary>
        private int SlideIndex => Data?.Data.IntArray.FirstOrDefault() ?? 0;
        private float AutoPlayInterval => Data?.Data.FloatArray.FirstOrDefault() ?? 0;
        
        private string[] Slides { get; set; }
        private string LastSlide { get; set; }
        private UniversalServerActivityData Data { get; set; }
        private bool ToPlayVideo { get; set; }

        /// <summary>
        /// Maps each activity id to the one MediaPlayer allowed to play its video. The first
        /// SlideItem that asks for an id supplies its own player as the value.
        /// </summary>
        private static readonly Dictionary<int, MediaPlayer> MediaPlayerByActivityId = new();
        /// <summary>
        /// The event is static, so a frame from the registered player reaches every enabled
        /// SlideItem, including items whose own player is not registered.
        /// </summary>
        private static event Action<VideoTextureInfo> OnVideoTexture = _ => { };
        
        /// <summary>
        /// Runs on each player loop update while enabled, and does nothing until a non-empty slide
        /// list arrives.
        /// </summary>
        void IUpdateLooped.ProcessUpdate()
        {
            if (Slides?.Length > 0)
            {
                var actualSlide = GetActualSlide();
                // Comparing with LastSlide starts a slide once per change instead of reloading it
                // on every update.
                if (actualSlide != LastSlide)
                {
                    StartVideoOrImageSlide(actualSlide);
                }
            }
        }

        public void UpdateSlideView(
            string[] slides,
            UniversalServerActivityData data)
        {
            Slides = slides;
            Data = data;
            // Only the text is applied at once; the slide itself changes on the next loop update.
            _textOnSlide.text = TextOnSlide;
        }
        
        public void UpdatePointerView(PresentationVolatileData data)
        {
            // Kills any running pointer tween first, so a new target does not compete with an
            // older move.
            DOTween.Kill(_transformPointer);
            _transformPointer.gameObject.SetActive(data.ToShowPointer);
            if (data.ToShowPointer)
            {
                // A normalised position of (0.5, 0.5) maps to the centre of the presentation rect.
                var pointerPosition = Rect.NormalizedToPoint(_transformPresentation.rect, data.PointerNormalizedPosition);
                _transformPointer
                    .DOLocalMove(pointerPosition, _pointerSmoothTime)
                    .SetEase(Ease.Linear);
            }
        }

        private void OnEnable()
        {
            // The pointer stays hidden until a volatile update asks for it to be shown.
            _transformPointer.gameObject.SetActive(false);
            if (_mediaPlayer != null)
            {
                _mediaPlayer.Events.AddListener(MediaPlayerHandler);
            }
            PlayerLoopModule.Add(this);
            OnVideoTexture += VideoTextureHandler;
        }
        
        private void OnDisable()
        {
            if (_mediaPlayer != null)
            {
                _mediaPlayer.Events.RemoveListener(MediaPlayerHandler);
            }
            PlayerLoopModule.Remove(this);
            OnVideoTexture -= VideoTextureHandler;
        }

        private void OnDestroy()
        {
            // Removes the map entry only when this item's player is the registered one, so
            // destroying any other item leaves the registered player in place.
            if (_mediaPlayer != null && ActivityId >= 0 && GetMediaPlayerForActivityId() == _mediaPlayer)
            {
                MediaPlayerByActivityId.Remove(ActivityId);
            }
        }

        private string GetActualSlide()
        {
            // With an interval of 10 and three slides, a time of 25 from start gives index 2 and
            // slide 2; a time of 35 gives index 3, which wraps to slide 0.
            var interval = AutoPlayInterval;
            if (interval > 0)
            {
                var timeFromStart = ActivitiesUtil.GetTimeFromStart(Data.ActivityId);
                var index = (int)(timeFromStart / interval);
                return Slides[index % Slides.Length];
            }
            else
            {
                // An index past the end, such as 5 with three slides, falls back to the first
                // slide instead of throwing.
                var index = SlideIndex < Slides.Length ? SlideIndex : 0;
                return Slides[index];
            }
        }

        private void StartVideoOrImageSlide(string slide)
        {
            LastSlide = slide;
            // The extension check ignores case, so .MP4 also counts as a video.
            if (LastSlide.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase))
            {
                StartVideoSlide(LastSlide);
            }
            else
            {
                // Leaving a video slide closes the player and undoes any flip before the image
                // loads.
                StopVideoSlideIfNeed();
                StartImageSlide(LastSlide);
            }
        }

        private void StartVideoSlide(string url)
        {
            // Runs only when the chosen slide changes, so a video slide that follows another opens
            // its own video.
            ToPlayVideo = true;
            
            // Clears the loader's url, so that switching back to an image later passes the url
            // comparison in StartImageSlide and loads it again.
            _loadingHelper.ResetUrlToLoad();
            // Only the registered player opens the video. Other items still set ToPlayVideo above,
            // so they accept the shared frames.
            if (_mediaPlayer != null && GetMediaPlayerForActivityId() == _mediaPlayer)
            {
                _mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, url, true);
                _mediaPlayer.Play();
            }
        }
        
        private void StopVideoSlideIfNeed()
        {
            if (ToPlayVideo)
            {
                ToPlayVideo = false;

                // Undoes the vertical flip that VideoTextureHandler may have applied.
                _loadingHelper.transform.localScale = Vector3.one;
                if (_mediaPlayer != null && GetMediaPlayerForActivityId() == _mediaPlayer)
                {
                    _mediaPlayer.CloseMedia();
                }
            }
        }

        private void StartImageSlide(string url)
        {
            // When overlay text is set, the loader gets an empty url instead of the slide image.
            url = string.IsNullOrEmpty(TextOnSlide) 
                ? url
                : string.Empty;
            // The loader is not restarted when it already holds the same url.
            if (_loadingHelper.UrlToLoad != url)
            {
                // Clean uses the same key as the Set call below, so the earlier load is cleared
                // before the new one starts.
                LoadingsModule.Clean("t");
                _loadingHelper.HidePhoto();
                _loadingHelper.Set("t", url);
            }
        }
        
        private void MediaPlayerHandler(
            MediaPlayer player,
            MediaPlayerEvent.EventType eventType,
            ErrorCode error)
        {
            // This runs for every player event, and neither the event type nor the error code is
            // checked; a frame is sent whenever the player has a texture.
            var textureProducer = player.TextureProducer;
            var texture = textureProducer.GetTexture(0);
            var requireVerticalFlip = textureProducer.RequiresVerticalFlip();
            if (texture != null)
            {
                OnVideoTexture(new VideoTextureInfo()
                {
                    ActivityId = ActivityId,
                    Texture = texture,
                    NeedVerticalFlip = requireVerticalFlip
                });
            }
        }
        
        private void VideoTextureHandler(VideoTextureInfo info)
        {
            // Frames are applied only while this item shows a video slide for the same activity
            // id.
            if (ToPlayVideo && ActivityId == info.ActivityId)
            {
                _rawImageFitter.SetTexture(info.Texture);
                if (info.NeedVerticalFlip)
                {
                    // The flip is set here but not cleared; StopVideoSlideIfNeed resets it when
                    // the video slide is left.
                    _loadingHelper.transform.localScale = new Vector3(1, -1, 1);
                }
            }
        }

        /// <summary>
        /// The first call for an activity id registers this item's player, so later items for the
        /// same id get that player back and do not open or close video themselves.
        /// </summary>
        private MediaPlayer GetMediaPlayerForActivityId()
        {
            return CollectionsUtil.GetOrAdd(ActivityId, MediaPlayerByActivityId, () => _mediaPlayer);
        }
    }
}
