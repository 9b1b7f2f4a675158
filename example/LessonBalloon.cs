// The balloon sections of the lesson: rubbing the balloon on hair, then sticking it to a wall.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A plain Level: the balloon moves up and down over a head of hair, the micro view's
	/// balloon slides with it, the arrow keys tilt gravity.</summary>
	static Level BalloonRubbing(Transform root)
	{
		Level level = Obj("BalloonRubbing", root).AddComponent<Level>();
		level.conditions = new[] { ResearchCondition.All };
		Transform t = level.transform;
		SoundList sounds = Host.Find("Game").GetComponent<Game>().sounds; // both balloon sections play these
		sounds.balloonStick = Clip("balloonStick", 0.5f);
		sounds.balloonRelease = Clip("balloonRelease", 0.5f);
		BalloonMovement balloon = Solid("RubBalloon", t, new Vector3(0, 1, 0)).AddComponent<BalloonMovement>();
		balloon.y = true;
		balloon.minMax = 2;
		balloon.microBalloonMoveSpeed = 0.5f;
		balloon.balloonEdge = Obj("BalloonEdge", balloon.transform, new Vector3(0, -1, 0));
		balloon.microBalloon = Solid("RubMicroBalloon", Obj("RubMicroView", t, new Vector3(4.5f, 3, 0)).transform, Vector3.zero);
		GameObject hair = Obj("Hair", t, new Vector3(0, -2, 0));
		hair.AddComponent<BalloonInput>();
		balloon.hairStrands = new GameObject[3];
		balloon.hairTips = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			balloon.hairStrands[i] = HairPart("HairStrand" + i, hair.transform, new Vector3(i - 1, -1, 0));
			balloon.hairTips[i] = HairPart("HairTip" + i, hair.transform, new Vector3(i - 1, 0.5f + i, 0));
		}
		return level;
	}

	static GameObject HairPart(string name, Transform parent, Vector3 localPosition)
	{
		GameObject g = Solid(name, parent, localPosition);
		g.AddComponent<HairStrand>();
		return g;
	}

	/// <summary>The InductionLevel: the charged balloon follows the pointer across the screen (start
	/// x 0, the wall at x 4), the microscope view shows the micro balloon coming down onto the wall's
	/// atoms and pushing their electrons away.</summary>
	static Level BalloonInduction(Transform root)
	{
		InductionLevel level = Obj("BalloonInduction", root).AddComponent<InductionLevel>();
		level.conditions = new[] { ResearchCondition.All };
		Transform t = level.transform;
		level.camera = Host.Find("Main Camera");

		level.microscopeView = Obj("MicroscopeView", t, new Vector3(-4, 2.5f, 0));
		level.viewerAnimation = Anim(level.microscopeView, "ViewerZoomIn", 1f).clip;
		level.wallAtoms = Solid("WallAtoms", level.microscopeView.transform, new Vector3(0, -1.5f, 0));
		level.wallElectrons = Solid("WallElectrons", level.wallAtoms.transform, Vector3.zero).AddComponent<PushWallElectrons>();
		level.wallElectrons.closenessThreshold = 0.01f;
		level.wallElectrons.maxDistance = 0.5f;
		level.microBalloon = Solid("MicroBalloon", level.microscopeView.transform, new Vector3(0, 1.5f, 0));
		level.microBalloonElectrons = Solid("MicroBalloonElectrons", level.microBalloon.transform, new Vector3(0, -0.3f, 0)).transform;

		BalloonWallMove balloon = level.balloon = Obj("Balloon", t, new Vector3(0, -1.5f, 0)).AddComponent<BalloonWallMove>();
		balloon.wallDistance = 4;
		balloon.negativeMoveDistance = 20f / 3f - 4; // the balloon's travel spans the screen, so it stays under the pointer
		balloon.electrons = level.microBalloonElectrons.gameObject;
		balloon.microBalloon = level.microBalloon;
		balloon.balloonModel = Solid("BalloonModel", balloon.transform, Vector3.zero);
		balloon.balloonWallTarget = Obj("BalloonWallTarget", t, new Vector3(4, -1.5f, 0)).transform;
		balloon.balloonShoulderTarget = Obj("BalloonShoulderTarget", t, new Vector3(-2, 0.5f, 0)).transform;
		level.hand = Obj("Hand", t).AddComponent<FollowPosition>();
		level.hand.follow = balloon.transform;
		level.hand.following = true;

		level.interactiveHelpCards = HelpCards("InductionHelpCards", t, 2);
		level.nextButton = Button("NextButton", t, new Vector3(5.5f, -4, 0), "NextSection");
		level.Popup_Wall = BalloonPopup("Popup_Wall", t, new Vector3(3, 3, 0));
		level.Popup_Balloon = BalloonPopup("Popup_Balloon", t, new Vector3(0, 1, 0));
		return level;
	}

	static GameObject BalloonPopup(string name, Transform parent, Vector3 localPosition)
	{
		GameObject g = Solid(name, parent, localPosition);
		Anim(g, "BloopIn", 0.25f).AddClip(new AnimationClip { name = "BloopOut", length = 0.25f }, "BloopOut");
		return g;
	}
}
