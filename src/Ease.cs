/// <summary>
/// Lists easing curve kinds: in, out and in-out forms of quad, cubic, quart, quint, sine, expo,
/// circ, bounce, back and elastic, plus Linear and Spring.
/// </summary>
public enum Ease
{
    EaseInQuad,
    EaseOutQuad,
    EaseInOutQuad,

    EaseInCubic,
    EaseOutCubic,
    EaseInOutCubic,

    EaseInQuart,
    EaseOutQuart,
    EaseInOutQuart,

    EaseInQuint,
    EaseOutQuint,
    EaseInOutQuint,

    EaseInSine,
    EaseOutSine,
    EaseInOutSine,

    EaseInExpo,
    EaseOutExpo,
    EaseInOutExpo,

    EaseInCirc,
    EaseOutCirc,
    EaseInOutCirc,

    Linear,
    Spring,

    EaseInBounce,
    EaseOutBounce,
    EaseInOutBounce,

    EaseInBack,
    EaseOutBack,
    EaseInOutBack,

    EaseInElastic,
    EaseOutElastic,
    EaseInOutElastic
}
