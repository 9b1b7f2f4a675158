// Scene 2, the sandbox: the user spawns charges at the pointer from the keypad, drags them with the
// mouse and watches them attract, repel and merge, with a grid of field arrows near the pointer.
// The sandbox lives in the one plain section that Game activates after its fade; the field viewer sits
// outside it, so its arrows have started before GameManager first moves them.
using UnityEngine;

public static partial class Scenes
{
	static GameObject PrefabWithRenderer(string name)
	{
		GameObject g = Obj(name, null);
		g.AddComponent<Renderer>();
		return Host.MakePrefab(g);
	}

	static void SandboxScene()
	{
		Game game = Frame(null);
		// The viewer finds the pointer 20 units in front of the camera: the cameras sit 20 behind z = 0.
		game.cameraOffset = new Vector3(0, 0, -20);
		GameObject mainCamera = Host.Find("Main Camera");
		mainCamera.transform.position = game.cameraOffset;
		GameObject camera2 = Obj("PerspectiveCamera", null, game.cameraOffset);
		camera2.tag = "MainCamera";
		Camera perspective = camera2.AddComponent<Camera>();
		perspective.orthographic = false;
		perspective.fieldOfView = 30f;
		camera2.SetActive(false);

		GameObject merge = Obj("MergeEffect", null);
		merge.AddComponent<ParticleSystem>().duration = 0.5f;
		merge.AddComponent<ParticleSystemSelfDestruct>();
		Host.MakePrefab(merge);

		GameObject particle = Solid("Particle", null, Vector3.zero);
		ChargedParticle cp = particle.AddComponent<ChargedParticle>();
		cp.GetComponent<Rigidbody>().useGravity = false;
		cp.massBasedOnCharge = true;
		cp.mergeOnCollision = true;
		cp.mergeParticlePrefab = merge;
		Add<TextMesh>("ChargeText", particle.transform, new Vector3(0, 0.7f, 0));
		Host.MakePrefab(particle);

		GameObject arrow = Obj("FieldArrow", null);
		arrow.AddComponent<Renderer>();
		VectorArrow va = arrow.AddComponent<VectorArrow>();
		va.magnitudeStyle = MagnitudeStyle.Length;
		va.arrowheadPrefab = PrefabWithRenderer("ArrowHead");
		va.arrowSpherePrefab = PrefabWithRenderer("ArrowSphere");
		Host.MakePrefab(arrow);

		Level level = Obj("Sandbox", null).AddComponent<Level>();
		level.conditions = new[] { ResearchCondition.All };
		game.levels = new[] { level };
		GameObject stage = Obj("Stage", level.transform);
		stage.AddComponent<GameStage>();
		GameManager manager = stage.AddComponent<GameManager>();
		manager.universe = Obj("Universe", stage.transform).AddComponent<UniversalField>();
		manager.particlePrefab = particle;
		manager.cameras = new[] { mainCamera, camera2 };
		Solid("Target", stage.transform, new Vector3(5.5f, 3.5f, 0)).AddComponent<ParticleTarget>().isActivatable = true;

		FieldViewer viewer = manager.fieldViewer = Obj("FieldViewer", null).AddComponent<FieldViewer>();
		viewer.universe = manager.universe;
		viewer.vectorPrefab = arrow;
		viewer.fieldViewerPlane = Obj("FieldViewerPlane", null, new Vector3(0, 0, 1));
		viewer.fieldViewerPlane.AddComponent<Renderer>();
		viewer.rows = 9;
		viewer.cols = 13;
		viewer.spacing = 0;
		viewer.fieldViewerSize = 1.5f;
		level.gameObject.SetActive(false);
	}
}
