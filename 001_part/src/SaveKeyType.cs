/// <summary>
/// Names kinds of save key, such as bit arrays, vectors and transform parts; Other is 0.
/// </summary>
public enum SaveKeyType {
	Other				= 0,
	BitArray			= 1,
	Vector3				= 2,
	Transform			= 3,
	Position			= 4,
	Rotation			= 5,
	Scale				= 6,
}
