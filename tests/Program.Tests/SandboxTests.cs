/*
 * Tests the sandbox scene, where charged particles live in GameManager.instance.universe and move
 * under their mutual forces. Particles come either from keypad keys at the pointer or from Spawn,
 * which instantiates the prefab directly, registers it with the universe and calls OnChange so its
 * name, text, colour and mass match its charges before use. Tests then let frames run and check
 * positions, forces, field vectors, merges and the keys for the viewer, pause and cameras. Near
 * compares vectors with a tolerance, because positions come out of the physics step and are not
 * exact.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The sandbox (scene 2): keypad charges, dragging, forces, merging, the field arrows.</summary>
public class SandboxTests
{
	static void StartSandbox()
	{
		Harness.Start(2);
		// Waits for level 0 to be active and its fade to finish.
		Harness.Until(() => Game.instance.levels[0].gameObject.activeSelf && Game.instance.fader.cutoff == 1f);
	}

	static ChargedParticle Spawn(float x, float y, int positives, int negatives)
	{
		GameManager m = GameManager.instance;
		ChargedParticle p = ((GameObject)UnityEngine.Object.Instantiate(m.particlePrefab, new Vector3(x, y, 0), Quaternion.identity)).GetComponent<ChargedParticle>();
		p.positiveCharges = positives;
		p.negativeCharges = negatives;
		m.universe.AddParticle(p);
		// Without this call, the name, text, colour and mass would not yet match the charges set
		// above.
		p.OnChange();
		return p;
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void KeypadChargesAttractAndADraggedOneFollowsThePointer()
	{
		StartSandbox();
		// Keypad9 makes a particle with a net charge of +3 and Keypad4 one with -1, each at the
		// pointer; they are found below by their generated names.
		Harness.Run("world -2 0", "key Keypad9", "world 2 0", "key Keypad4", "frames 1");
		ChargedParticle plus = Host.Find("PParticle_3").GetComponent<ChargedParticle>();
		ChargedParticle minus = Host.Find("NParticle_-1").GetComponent<ChargedParticle>();
		Assert.Equal(2, GameManager.instance.universe.Count());
		float start = Vector3.Distance(plus.position, minus.position);
		Harness.Run("wait 2");
		// In 2 s the unlike pair pulls more than 0.4 units closer together.
		Assert.True(Vector3.Distance(plus.position, minus.position) < start - 0.4f);

		Vector3 at = minus.position;
		Harness.Run(FormattableString.Invariant($"world {at.x} {at.y}"), "down");
		Vector3 offset = minus.position - at; // it moved on a little in the two frames; the grab keeps that
		Harness.Run("world 3 3");
		// While held, the particle is out of the universe, which holds only the other particle.
		Assert.Equal(new object[] { plus }, GameManager.instance.universe.particles.ToArray());
		Harness.Run("world 4 -2");
		Near(new Vector3(4, -2, 0) + offset, minus.position);
		// Releasing puts the particle back into the same universe.
		Harness.Run("up");
		Assert.Equal(2, GameManager.instance.universe.Count());
		Assert.Equal(minus.universe, GameManager.instance.universe);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void CoulombForceAndFieldHaveTheirSignsAndMagnitudes()
	{
		StartSandbox();
		ChargedParticle plus = Spawn(0, 0, 2, 0), minus = Spawn(2, 0, 0, 1);
		// kMod 1.5 x (+2)(-1)/2^2: attraction of 0.75 each way.
		Near(new Vector3(0.75f, 0, 0), plus.ForceOnParticle());
		Near(new Vector3(-0.75f, 0, 0), minus.ForceOnParticle());
		// Making it +2 turns the pull into a push: 1.5 x 2 x 2 / 4 = 1.5, pointing away along -x.
		minus.positiveCharges = 2; minus.negativeCharges = 0;
		Near(new Vector3(-1.5f, 0, 0), plus.ForceOnParticle());
		UnityEngine.Object.Destroy(plus.gameObject); UnityEngine.Object.Destroy(minus.gameObject);
		// Destroy takes effect at the end of the frame, so one frame runs before the next
		// particles are spawned.
		Harness.Run("frames 1");

		Spawn(-3, 0, 3, 0);
		Spawn(0, 2, 0, 1);
		// Away from +3 (3/9 along +x), towards -1 (1/4 along +y).
		Near(new Vector3(1f / 3, 0.25f, 0), GameManager.instance.universe.fieldVectorAt(Vector3.zero));

		Harness.Run("world -1.5 1.5");
		// Only arrows with an enabled renderer are checked; each must point along the normalised
		// field at its own position.
		VectorArrow[] shown = GameManager.instance.fieldViewer.vectors.Cast<GameObject>().Select(g => g.GetComponent<VectorArrow>())
			.Where(v => v.GetComponent<Renderer>().enabled).ToArray();
		Assert.NotEmpty(shown);
		foreach (VectorArrow v in shown)
			Near(GameManager.instance.universe.fieldVectorAt(v.transform.position).normalized, v.transform.up);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void OnChangeSetsColourNameTextAndMass()
	{
		StartSandbox();
		ChargedParticle p = Spawn(0, 0, 2, 3);
		Harness.Run("frames 1");
		// Two positives and three negatives give a net -1: named NParticle_-1, text "++---",
		// coloured red and set to merge on collision.
		Assert.Equal(("NParticle_-1", "++---", 3603f), (p.name, p.GetComponentInChildren<TextMesh>().text, p.GetComponent<Rigidbody>().mass));
		Assert.Equal(Color.red, p.GetComponent<Renderer>().material.color);
		Assert.True(p.mergeOnCollision);
		p.positiveCharges = 4; p.OnChange();
		// At a net +1 the particle turns blue, is named PParticle_1 and no longer merges.
		Assert.Equal(("PParticle_1", "++++---", 7203f), (p.name, p.GetComponentInChildren<TextMesh>().text, p.GetComponent<Rigidbody>().mass));
		Assert.Equal(Color.blue, p.GetComponent<Renderer>().material.color);
		Assert.False(p.mergeOnCollision);
		p.negativeCharges = 4; p.OnChange();
		// Equal counts give the name NeutralParticle0 and the colour white.
		Assert.Equal(("NeutralParticle0", Color.white), (p.name, p.GetComponent<Renderer>().material.color));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ATouchingNegativeMergesIntoAnUnlikeChargeOnly()
	{
		StartSandbox();
		// Each pair starts 0.9 apart; only the unlike pair is expected to merge.
		ChargedParticle plus = Spawn(0, 0, 3, 0), minus = Spawn(0.9f, 0, 0, 1);
		ChargedParticle a = Spawn(-4, -3, 0, 1), b = Spawn(-3.1f, -3, 0, 1);
		Harness.Run("frames 3");
		// Unity's overloaded bool test is false once the object is destroyed, so this checks that
		// the negative is gone.
		Assert.False(minus);
		// The positive takes on the negative's charge, +++-, for a net +2.
		Assert.Equal(("PParticle_2", "+++-", 5401f), (plus.name, plus.GetComponentInChildren<TextMesh>().text, plus.GetComponent<Rigidbody>().mass));
		Assert.NotNull(Host.Find("MergeEffect(Clone)"));
		Assert.True(a && b);
		Assert.Equal(new object[] { plus, a, b }, GameManager.instance.universe.particles.ToArray());
		Harness.Run("wait 1");
		// The merge effect removes itself within a second.
		Assert.Null(Host.Find("MergeEffect(Clone)"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void GridIsCentredAndKeysToggleViewerPauseAndCameras()
	{
		StartSandbox();
		Vector3[] cells = GameManager.instance.fieldViewer.vectors.Cast<GameObject>().Select(g => g.transform.position).ToArray();
		// The grid has 9 rows of 13 arrows, centred on the origin from -6 to 6 in x and -4 to 4 in
		// y.
		Assert.Equal(9 * 13, cells.Length);
		Assert.Equal((-6f, 6f, -4f, 4f), (cells.Min(c => c.x), cells.Max(c => c.x), cells.Min(c => c.y), cells.Max(c => c.y)));

		Harness.Run("key F");
		Assert.False(Host.Find("FieldViewerPlane").activeSelf);
		Harness.Run("key F");
		Assert.True(Host.Find("FieldViewerPlane").activeSelf);

		// Space pauses time and turns the background grey; pressing it again restores time and
		// black.
		Harness.Run("key Space");
		Assert.Equal((0f, Color.grey), (Time.timeScale, Camera.main.backgroundColor));
		Harness.Run("key Space");
		Assert.Equal((1f, Color.black), (Time.timeScale, Camera.main.backgroundColor));

		// Tab swaps the active camera between the main camera and the perspective camera, turning
		// the other one off.
		Harness.Run("key Tab");
		Assert.Equal("PerspectiveCamera", Camera.main.name);
		Assert.False(Host.Find("Main Camera").activeSelf);
		Harness.Run("key Tab");
		Assert.Equal("Main Camera", Camera.main.name);
		Assert.False(Host.Find("PerspectiveCamera").activeSelf);
		Harness.NoScriptThrew();
	}
}
