/// <summary>
/// How a VectorArrow shows its magnitude: by transparency, by length, or both.
/// </summary>
public enum MagnitudeStyle {
	Alpha,
	Length,
	AlphaLength,
	AlphaLengthSpeed
}
