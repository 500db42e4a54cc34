/*
 * Shows a color readout while the cursor hovers a color bar. Pointer enter fades the text and
 * swatch in and picks the color source. While the cursor is inside, Update maps its horizontal
 * position to a 0–1 ratio and turns that into a number and a color each frame. Pointer exit fades
 * both out. The number spans 0 to MaxValue, or the DebugMode minimum to maximum when RenderMode is
 * 3 or more.
 */
using DG.Tweening;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShowIntensityValue : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

RectTransform rectTransform;

//鼠标坐标值

Vector2 mousePosition;

//颜色值

public int MaxValue = 255;

float ColorValue;

Color RecordColor;

public Image ColorIcon; //风格颜色示意图

public TextMeshProUGUI ColorText; //风格颜色数值

private bool InColorArea; //是否在风格颜色区域

private bool UseGradient; //使用渐变

private Image ImageSample; //旧风格预览图源文件

private Gradient GradientSample; //新风格预览图渐变源

//旧风格颜色提取所用变量

private byte[] rawTextureData;

private Color32[] pixels;

private int TextureWidth, TextureHeight;

private int pixelIndex;

private byte r, g, b;

public static ShowIntensityValue Instance; //单例模式

public int DistanceRange;

public int StartPoint;

private float Ratio;

void Awake() {

if (Instance == null) {

Instance = this;

}

rectTransform = GetComponent<RectTransform>();

//初始化文本与图标透明度

ColorText.DOFade(0, 0.1f);

ColorIcon.DOFade(0, 0.1f);

}

void Update() {

if (InColorArea) { //光标在彩色区域内

RectTransformUtility.ScreenPointToLocalPointInRectangle(

rectTransform,
(Vector2)Input.mousePosition,

null,
out mousePosition

);

// Assumes the local point is measured from a centered pivot: width 200 and x -50 give
// (-50+100)/200 = 0.25.
Ratio = (mousePosition.x + rectTransform.rect.width / 2f) / rectTransform.rect.width;

if (Global.Instance.RenderMode < 3) //非几何模式

{

Ratio = Mathf.Clamp(Ratio, 0f, 1f);

// With MaxValue 255, a ratio of 0.25 gives 63.75, which the F0 format shows as 64.
ColorValue = Ratio * MaxValue;

} else //几何模式

{

DistanceRange = DebugMode.Instance.MaxUniversalValue - DebugMode.Instance.MinUniversalValue;

StartPoint = DebugMode.Instance.MinUniversalValue;

// The ratio is not clamped in this branch; with min 0 and max 50, a ratio of 0.4 gives 20.
ColorValue = Ratio * DistanceRange + StartPoint;

}

ColorText.text = ColorValue.ToString("F0");

if (UseGradient) //新风格，用渐变

{

RecordColor = Global.Instance.UniversalColorSpace.Evaluate(Ratio);

} else //旧风格，直接从图中拿

{

// ImageSample and TextureWidth are set in OnPointerEnter, so this branch depends on that call
// having run first.
pixels = ImageSample.sprite.texture.GetPixels32();

// Indexes only the first pixel row. ColorValue / MaxValue equals Ratio, so Ratio 1 gives the
// row's last pixel.
RecordColor = pixels[(int)(((ColorValue / MaxValue) * (TextureWidth - 1)))];

}

ColorIcon.color = ColorText.color = RecordColor;

}

}

public void OnPointerEnter(PointerEventData eventData) {

if (Global.Instance.ActiveCamMode)return;

if (Global.Instance.ColorMode<3)

{

InColorArea = true; //光标处于彩色区域

}

ColorText.DOFade(1, 0.1f);

ColorIcon.DOFade(1, 0.1f);

// The enabled flag of the button's gradient component decides whether Update evaluates the
// gradient or samples the sprite's pixels.
UseGradient = GlobalRef.Instance.ShowColorSettingButton.GetComponent<UIGradient>().enabled;

if (UseGradient) { //新风格，用渐变

GradientSample = GlobalRef.Instance.ShowColorSettingButton.GetComponent<UIGradient>().EffectGradient;

} else //旧风格，直接从图中拿

{

ImageSample = GlobalRef.Instance.ShowColorSettingButton;

TextureWidth = ImageSample.sprite.texture.width;

}

}

public void OnPointerExit(PointerEventData eventData) {

if(Global.Instance.ActiveCamMode)return;

InColorArea = false;//光标离开彩色区域

ColorText.DOFade(0, 0.3f);

ColorIcon.DOFade(0, 0.3f);

}

public void UpdateTypeSampleColor(Image img) {

ColorIcon.color = ColorText.color = RecordColor = img.color;

// The swatch's position among its siblings is shown as its value.
ColorText.text = (img.transform.GetSiblingIndex()).ToString();

}

}
