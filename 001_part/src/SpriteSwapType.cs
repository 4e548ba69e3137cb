/// <summary>
/// Invalid is 0 here, so default(SpriteSwapType) is Invalid; body parts use hundred-blocks, with
/// mouth talk shapes at 600 to 604.
/// </summary>
public enum SpriteSwapType {
	Invalid		= 0,
	MouthOpen	= 1,
	MouthClose	= 2,
	EyesOpen	= 100,
	EyesPartial	= 101,
	EyesClosed	= 102,
	Arms		= 200,
	Legs		= 300,
	Tail		= 400,
	EyeWinkOpen = 500,
	EyeWinkPartial = 501,
	EyeWinkClosed = 502,
	MouthTalkAH = 600,
	MouthTalkEEE = 601,
	MouthTalkFFF = 602,
	MouthTalkOH = 603,
	MouthTalkUH = 604
}
