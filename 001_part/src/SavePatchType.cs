public enum SavePatchType {
	/// <summary>
	/// CopyOld must stay 0, so an unset value behaves as a plain copy.
	/// </summary>
	CopyOld				= 0,		// DEFAULT, DO NOT CHANGE
	Addative			= 1,		// New = Original + Offset
	Max					= 2,		// New = MAX(Original,Incoming)
	Min					= 3,		// New = MIN(Original,Incoming)
	And					= 4,		// New = Original & Incoming
	Or					= 5,		// New = Original | Incoming
}
