using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using DG.Tweening;
using SolneDex;

public static class AdLayoutHelper
{
	/// <summary>
	/// NativeAD and BannerHeight must be direct children of the container. BannerHeight needs a
	/// LayoutElement and NativeAD needs an AspectRatioFitter below it; a missing one throws
	/// NullReferenceException.
	/// </summary>
	public static void Layout(RectTransform adContainerTr, float aspect, float bannerHeightInPx)
	{
		var nativeAdTr = adContainerTr.Find("NativeAD") as RectTransform;
		var bannerHeightTr = adContainerTr.Find("BannerHeight") as RectTransform;

		var canvas = GameUtil.GetRootCanvas(adContainerTr);
		var cavSz = canvas.GetComponent<RectTransform>().sizeDelta;
		// Canvas points per screen pixel. For example, 1280 / 1920 ≈ 0.667, so a 150 px banner
		// becomes 100 points.
		float pxPerCavPt = cavSz.y / Screen.height;

		// 0. calc banner height in canvas points
		float bannerH = bannerHeightInPx * pxPerCavPt;  //banner height in canvas point
		
		// 1. set banner height to bannerheigh
		bannerHeightTr.GetComponent<LayoutElement>().preferredHeight = bannerH;
		// The layout is rebuilt now so that NativeAD's rect already reflects the new banner height
		// when it is read below.
		LayoutRebuilder.ForceRebuildLayoutImmediate(adContainerTr);
		
		// 2. calc the proper ad container aspect
		// and adjuest "NativeAD" size,width > height *aspect, height ,else width
		var sz = nativeAdTr.rect.size;
		float realAdAspect = sz.x / sz.y;
		
		var fitter = nativeAdTr.GetComponentInChildren<AspectRatioFitter>();
		var fitTr = fitter.GetComponent<RectTransform>();
		
		fitter.aspectRatio = aspect;
		if (realAdAspect >= aspect)
		{
			fitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
			fitTr.sizeDelta = new Vector2(0.0f, nativeAdTr.rect.size.y);
		}
		else
		{
			fitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
			fitTr.sizeDelta = Vector2.zero;
		}
		fitTr.anchoredPosition = Vector2.zero;
		LayoutRebuilder.ForceRebuildLayoutImmediate(nativeAdTr);
	}

	/// <summary>
	/// This overload changes no transform. It only returns, as adRect in screen coordinates, the
	/// container area above the banner, fitted to aspect.
	/// </summary>
	public static void Layout(RectTransform adContainerTr, float aspect, 
		float bannerHeightInPx, float padding,
		out Rect adRect)
	{
		float bannerH = 0.0f;
		var canvas = GameUtil.GetRootCanvas(adContainerTr);

		var cavSz = canvas.GetComponent<RectTransform>().sizeDelta;
		float pxPerCavPt = cavSz.y / Screen.height;

		//banner height plus padding in canvas points
		bannerH = bannerHeightInPx * pxPerCavPt + padding;

		var srcRect = adContainerTr.rect;
		var actualAdContainerRect = srcRect;
		actualAdContainerRect.yMin += bannerH;

		float actualAdAspect = actualAdContainerRect.width / actualAdContainerRect.height;
		adRect = actualAdContainerRect;

		//if actual ad container is not wide enough to containter the provided ad ,
		//then resize it to fit provided ad width 
		if (aspect != 0 && actualAdAspect != aspect)
		{
			if (actualAdAspect > aspect)
			{
				//should resize "ad container" width
				float width = aspect * actualAdContainerRect.height;
				adRect.width = width;
				var pos = adRect.position;
				pos.x = actualAdContainerRect.center.x - adRect.width / 2;
				adRect.position = pos;
			}
			else
			{
				//heigh
				var height = actualAdContainerRect.width / aspect;
				adRect.height = height;

				//pos
				var pos = adRect.position;
				// Shortened but kept against the top edge, so the gap opens just above the banner.
				pos.y = actualAdContainerRect.yMax - adRect.height;
				adRect.position = pos;
			}
		}

		//to world coords
		adRect.position = adContainerTr.TransformPoint(adRect.position);
		adRect.size = adContainerTr.TransformVector(adRect.size);
		adRect = GameUtil.GetScreenRect(adRect, canvas.worldCamera);
	}
}
