/*
 * Lets the user pick a region of a texture and returns it as a new texture of a requested size.
 * Show sets the frame to the largest rectangle with the result's aspect that fits the texture.
 * Dragging moves the frame's center and the slider shrinks it. UpdateCrop keeps the frame inside
 * the image and sizes it on screen. On OK, that region is blitted into a render texture of the
 * result size and copied to a Texture2D for the callback. Positions and scales are normalized 0–1
 * texture coordinates. The crop state lives in static fields.
 */
using PrinoNo.CoreLib.Constants;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.UILib.Components.Helpers;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common.Popups.CropTexture
{
	public class CropTexturePopupSubview : BasePopupSubview
	{
		[SerializeField]
		private Button _buttonCancel;

		[SerializeField]
		private Button _buttonOk;

		[SerializeField]
		private DragHelper _dragHelper;

		[SerializeField]
		private RectTransform _transformCrop;

		[SerializeField]
		private RectTransform _transformCropParent;

		[SerializeField]
		private AspectRatioFitter _ratioFitter;

		[SerializeField]
		private RawImage _rawImage;

		[SerializeField]
		private Slider _sliderSize;

		//Result
		private static Vector2 _cropPosition;
		private static Vector2 _cropScale;
		private static Vector2 _maxCropScale;
		private static Vector2Int _resultSize;
		private static Texture _texture;
		private static Action<Texture2D> _onCrop;

		public void Show(Vector2Int resultSize, Texture texture, Action<Texture2D> onCrop)
		{
			Vector2Int textureSize = texture.GetTextureSize();
			// Example: a 1000x500 texture with a 200x200 result gives rectScale (0.2, 0.4), which
			// divided by 0.4 gives a crop scale of (0.5, 1): a full-height square 500 pixels wide.
			Vector2 rectScale = (Vector2) resultSize / textureSize;

			_cropPosition = CoreLibValues.Half2;
			_cropScale = rectScale / Mathf.Max(rectScale.x, rectScale.y);
			_maxCropScale = _cropScale;
			_resultSize = resultSize;
			_texture = texture;
			_onCrop = onCrop;

			// Multiplying by 1f avoids integer division, so 1000x500 gives 2 and not a truncated
			// value.
			_ratioFitter.aspectRatio = (texture.width * 1f) / texture.height;
			_rawImage.texture = texture;
			// The slider's value scales the maximum crop, so 1 starts at full size.
			_sliderSize.value = 1;

			gameObject.SetActive(true);

			UpdateCrop();
		}

		protected override void Awake()
		{
			base.Awake();

			_buttonCancel.onClick.AddListener(Hide);
			_buttonOk.onClick.AddListener(OkHandler);
			_dragHelper.OnDrag += DragHandler;
			_sliderSize.onValueChanged.AddListener(SliderHandler);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_rawImage.texture = null;
			_texture = null;
		}

		private void DragHandler(PointerEventData data)
		{
			RectTransform parent = _transformCropParent;
			Vector2 screenPoint = data.position;
			Camera eventCamera = data.enterEventCamera;

			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPoint, eventCamera, out Vector2 point))
			{
				// PointToNormalized maps the local point into 0–1 over the parent rect, and
				// UpdateCrop then clamps it further.
				_cropPosition = Rect.PointToNormalized(parent.rect, point);
				UpdateCrop();
			}
		}

		private void SliderHandler(float value)
		{
			// A value of 0 gives a zero-sized frame and a zero blit scale.
			_cropScale = _maxCropScale * value;
			UpdateCrop();
		}

		private void OkHandler()
		{
			// Builds the crop before Hide, while _texture still holds the source that OnDisable
			// clears.
			_onCrop.Invoke(GetCropped());
			Hide();
		}

		private void UpdateCrop()
		{
			// Keeps the frame's center at least half a frame from each edge. With a scale of 0.5
			// on x, max is 0.25, so the center is clamped to [0.25, 0.75].
			Vector2 max = (Vector2.one - _cropScale) / 2;
			Vector2 min = CoreLibValues.Half2 - max;
			Vector2 max2 = CoreLibValues.Half2 + max;
			_cropPosition.x = Mathf.Clamp(_cropPosition.x, min.x, max2.x);
			_cropPosition.y = Mathf.Clamp(_cropPosition.y, min.y, max2.y);

			_transformCrop.localPosition = Rect.NormalizedToPoint(_transformCropParent.rect, _cropPosition);
			_transformCrop.sizeDelta = _transformCropParent.rect.size * _cropScale;
		}

		private static Texture2D GetCropped()
		{
			// Turns the center into the lower-left corner, used as the blit offset. For center 0.5
			// and scale 0.5 this is 0.25.
			Vector2 position = _cropPosition - _cropScale / 2;

			RenderTexture renderTexture = RenderTexture.GetTemporary(_resultSize.x, _resultSize.y);
			Graphics.Blit(_texture, renderTexture, _cropScale, position);

			Texture2D copy = renderTexture.Copy(TextureFormat.RGB24, false);
			// The temporary render texture is released only after its pixels are copied out.
			RenderTexture.ReleaseTemporary(renderTexture);

			return copy;
		}
	}
}
