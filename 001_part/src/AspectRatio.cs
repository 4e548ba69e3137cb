/// <summary>
/// Three screen aspect ratios, numbered 0 to 2 in declaration order.
/// </summary>
public enum AspectRatio
{
	Ratio_3_4,
	Ratio_9_16,
	Ratio_9_18
}
