/*
 * Serializable pairing of an atom's data with the tail positions offered for it.
 */
using UnityEngine;

[System.Serializable]
public class VectorQuestion {
	public QuickAtomData atom;
	public TailPosition[] tailPositions;
}
