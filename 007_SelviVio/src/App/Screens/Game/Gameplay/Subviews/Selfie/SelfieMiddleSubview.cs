/*
 * Runs the selfie camera screen, showing the local character's selfie render and recording either
 * a photo or a video of up to 20 seconds. Toggles choose photo or video mode, front or back
 * camera, and landscape or portrait, and they are locked while a video records. OnEnable takes the
 * selfie manager, syncs the toggles, and subscribes to render texture changes and finished-video
 * events. OnDisable closes the photo result, stops any running video, unsubscribes and deactivates
 * the selfie feature. LateUpdate fills the progress ring and stops the video at the limit. Back
 * stops a running video first and only hides the screen otherwise.
 */
using SelviVio.App.Constants;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Model.Enumerations;
using static SelviVio.App.Modules.Character.Components.My.SelfieFeature;
using SelviVio.App.Screens.Common;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Modules.PhotoRecording;
using SelviVio.Core.Modules.VideoRecording;
using UnityEngine;
using UnityEngine.UI;
using DeviceOrientation = SelviVio.App.Modules.Character.Components.My.SelfieFeature.DeviceOrientation;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Selfie
{
	public class SelfieMiddleSubview: BaseMiddleSubview
	{
		private enum RecordingMode { Photo, Video }
		
		private const float MaxVideoDuration = 20;
		
		[SerializeField] private AspectRatioFitter _aspectRatioFitter;
		[SerializeField] private RawImage _rawImageCameraRender;
		[SerializeField] private Button _buttonRecord;
		[SerializeField] private Toggle _toggleVideoMode;
		[SerializeField] private Toggle _toggleDeviceOrientation;
		[SerializeField] private Toggle _toggleCameraOrientation;
		[SerializeField] private PrinoNo.UILib.Components.Graphics.BaseCircleGraphic _circleProgress;
		[SerializeField] private PhotoResultTopSubview _photoResultSubview;

		private SelviVio.App.Modules.Character.Components.My.SelfieFeature.IManager _selfieManager;
		
		private bool 			_isVideoRecordingNow;
		private float           _recordingStartTime;
		private RecordingMode   _recordingMode;

		protected override void Awake()
		{
			// Listeners are added once here. Setting a toggle's isOn in OnEnable fires these
			// handlers whenever the value actually changes.
			_buttonBackground.onClick.AddListener(HandleBack);
			_toggleVideoMode.onValueChanged.AddListener(ChangeRecordingMode);
			_toggleCameraOrientation.onValueChanged.AddListener(ChangeCameraOrientation);
			_toggleDeviceOrientation.onValueChanged.AddListener(ChangeDeviceOrientation);
			_buttonRecord.onClick.AddListener(HandleRecordButton);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			
			_isVideoRecordingNow      	   		   = false;
			_circleProgress.AngleFill 	   		   = 0;
			// The manager is fetched again on every enable, so the local character must exist by
			// then. It is kept so OnDisable can unsubscribe from the same instance.
			_selfieManager             	   		   = CharacterModule.GetMyLocalCharacter().SelfieManager;
			// _recordingMode is not reset on disable, so the screen reopens in the last chosen
			// mode.
			_toggleVideoMode.isOn        	   	   = _recordingMode == RecordingMode.Video;
			_toggleCameraOrientation.isOn 		   = _selfieManager.CurrentCameraOrientation == CameraOrientation.Front;
			_toggleDeviceOrientation.isOn          = _selfieManager.CurrentDeviceOrientation == DeviceOrientation.Landscape;
			VideoRecordingModule.OnRecorded 	   += VideoRecordedHandler;
			_selfieManager.OnRenderTextureChanged += UpdateCameraRenderView;
			
			// Applies the current texture now, because the change event only reports later swaps.
			UpdateCameraRenderView(_selfieManager.RenderTexture);
			ChangeUiState(true);
		}
		
		protected override void OnDisable()
		{
			_photoResultSubview.gameObject.SetActive(false);
			
			base.OnDisable();
			
			// A video still recording when the screen closes is stopped, which also resets the
			// ring and unlocks the toggles.
			if (_isVideoRecordingNow)
			{
				StopVideoRecording();
			}
			
			VideoRecordingModule.OnRecorded        -= VideoRecordedHandler;
			_selfieManager.OnRenderTextureChanged  -= UpdateCameraRenderView;
			
			CharacterModule.DeactivateFeature(FeatureKind.Selfie);
		}

		protected override void ProcessKeysInput()
		{
			ProcessTogglesInput();
			ProcessEnter();
			ProcessBack();
		}

		private void LateUpdate()
		{
			if (_isVideoRecordingNow)
			{
				// Example: 5 seconds after the start, the fraction is 5/20 = 0.25 and the ring
				// fills 90 degrees. At 20 seconds or later it clamps to 1, the ring fills 360
				// degrees and the recording stops.
				float fraction = Mathf.Clamp01((Time.time - _recordingStartTime) / MaxVideoDuration);
				_circleProgress.AngleFill = fraction * 360;
				
				if (fraction >= 1)
				{
					StopVideoRecording();
				}
			}
		}

		private void ProcessTogglesInput()
		{
			// Keys cannot change the toggles during a recording, which matches the toggles being
			// non-interactable then. Because of the else-if chain, at most one toggle flips per
			// frame.
			if (_isVideoRecordingNow) return;

			if (Input.GetKeyDown(KeyCode.V))
			{
				_toggleVideoMode.isOn = !_toggleVideoMode.isOn;
			}
			else if (Input.GetKeyDown(KeyCode.C))
			{
				_toggleCameraOrientation.isOn = !_toggleCameraOrientation.isOn;
			}
			else if (Input.GetKeyDown(KeyCode.O))
			{
				_toggleDeviceOrientation.isOn = !_toggleDeviceOrientation.isOn;
			}
		}

		private void ProcessEnter()
		{
			if (Input.GetKeyDown(KeyCode.Return))
			{
				HandleRecordButton();
			}
		}

		/// <summary>
		/// The same button or Enter stops a running video, starts one in video mode, or takes a
		/// photo in photo mode.
		/// </summary>
		private void HandleRecordButton()
		{
			if (_isVideoRecordingNow)
			{
				StopVideoRecording();
			}
			else if (_recordingMode == RecordingMode.Video)
			{
				StartVideoRecording();
			}
			else
			{
				RecordPhoto();
			}
		}

		private void ProcessBack()
		{
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F1))
			{
				HandleBack();
			}
		}

		private void HandleBack()
		{
			if (_isVideoRecordingNow)
			{
				StopVideoRecording();
			}
			else
			{
				Hide();
			}
		}

		private void StartVideoRecording()
		{
			_isVideoRecordingNow = true;
			_recordingStartTime  = Time.time;
			VideoRecordingModule.StartRecording(_selfieManager.Camera, _selfieManager.Camera);
			ChangeUiState(false);
		}
		
		private void StopVideoRecording()
		{
			_isVideoRecordingNow      = false;
			_circleProgress.AngleFill = 0;
			VideoRecordingModule.StopRecording();
			ChangeUiState(true);
		}

		private void RecordPhoto()
		{
			// The result panel opens from the completion callback and reads the module's
			// RecordedPhoto at that point.
			PhotoRecordingModule.RecordPhoto(_selfieManager.Camera, () => _photoResultSubview.Show(PhotoRecordingModule.RecordedPhoto));
		}

		private void ChangeRecordingMode(bool isVideoMode)
		{
			_recordingMode            = isVideoMode ? RecordingMode.Video : RecordingMode.Photo;
			_circleProgress.AngleFill = 0;
		}
		
		private void ChangeCameraOrientation(bool isFront)
		{
			_selfieManager.Change(isFront ? CameraOrientation.Front : CameraOrientation.Back);
		}

		private void ChangeDeviceOrientation(bool isLandscape)
		{
			_selfieManager.Change(isLandscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait);
		}
		
		private void UpdateCameraRenderView(Texture renderTexture)
		{
			if (renderTexture != null)
			{
				// Multiplying by 1f forces float division, so 1920 by 1080 gives about 1.78
				// instead of integer 1. A null texture is ignored and the previous image stays.
				_aspectRatioFitter.aspectRatio = renderTexture.width * 1f / renderTexture.height;
				_rawImageCameraRender.texture = renderTexture;
			}
		}
		
		/// <summary>
		/// Passing true unlocks the three toggles, and passing false locks them while a video
		/// records.
		/// </summary>
		private void ChangeUiState(bool state)
		{
			_toggleCameraOrientation.interactable = state;
			_toggleDeviceOrientation.interactable = state;
			_toggleVideoMode.interactable         = state;
		}

		/// <summary>
		/// Runs for every OnRecorded event raised while this screen is enabled, including the stop
		/// triggered from OnDisable.
		/// </summary>
		private static void VideoRecordedHandler()
		{
			Message.Show(LocalizationIds.YourVideoSaved, "cmn.Cool");
		}
	}
}
