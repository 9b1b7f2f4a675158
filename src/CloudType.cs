/// <summary>
/// The shape of a ParticleCloud: a sphere of radius width, or a box of width, height and depth.
/// </summary>
public enum CloudType {
	Sphere,
	Rectangle
}
