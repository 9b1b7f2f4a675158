/*
 * Checks three pieces of shared code on their own, each after Host.Reset. Resource.Create sorts a
 * parsed JSON body into user, general or error resources by media type and status;
 * AM_ArrowParameters points and stretches an arrow so that its head lands on a point; and
 * Level.IsCondition matches research conditions.
 */
using DrasaRa.Api;
using DrasaRa.Api.Resources;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The first commit's own rules that every job rests on.</summary>
public class CoreTests
{
	[Fact]
	public void ResourceCreateSortsUserGeneralAndErrorAnswers()
	{
		Host.Reset();
		WWW request = new WWW("http://127.0.0.1:9/");
		Status ok = new Status(200, "OK", "");

		// A user media type yields a UserResource whose id, display name, token and username come
		// from the body's id and attributes.
		ResponseData user = Resource.Create(request, JSONNode.Parse(
			"{\"id\":\"7\",\"attributes\":{\"mediaType\":\"application/vnd.api+json;type=user\",\"displayName\":\"Ada\",\"token\":\"t1\",\"username\":\"ada\"}}"), ok);
		Assert.False(user.HasErrors());
		UserResource u = user.GetResource<UserResource>(Resource.MEDIA_TYPE_USER);
		Assert.Equal(("7", "Ada", "t1", "ada"), (u.GetId(), u.GetDisplayName(), u.GetToken(), u.GetUsername()));

		// An unknown media type, or none at all in an empty object, still yields a general
		// resource.
		ResponseData general = Resource.Create(request, JSONNode.Parse("{\"id\":\"f\",\"attributes\":{\"mediaType\":\"text/other\"}}"), ok);
		Assert.False(general.HasErrors());
		Assert.Equal(Resource.MEDIA_TYPE_GENERAL, general.GetResource<Resource>(Resource.MEDIA_TYPE_GENERAL).GetMediaType());
		Assert.NotNull(Resource.Create(request, JSONNode.Parse("{}"), ok).GetResource<Resource>(Resource.MEDIA_TYPE_GENERAL));

		// A 401 status with an errors array yields an ErrorResource under the error key and
		// nothing under the general key.
		ResponseData error = Resource.Create(request, JSONNode.Parse("{\"errors\":[{\"detail\":\"no\"}]}"), new Status(401, "Unauthorized", "no"));
		Assert.True(error.HasErrors());
		Assert.IsType<ErrorResource>(error[Resource.MEDIA_TYPE_ERROR]);
		Assert.Null(error[Resource.MEDIA_TYPE_GENERAL]);
	}

	[Fact]
	public void ArrowLookAtAndStretchPutTheHeadOnThePoint()
	{
		Host.Reset();
		AM_ArrowParameters arrow = null;
		Host.Build(() =>
		{
			arrow = Scenes.Obj("Arrow", null, new Vector3(1, 1, 0)).AddComponent<AM_ArrowParameters>();
			arrow.body = Scenes.Obj("Body", arrow.transform);
			arrow.head = Scenes.Obj("Head", arrow.transform);
		});
		Vector3 target = new Vector3(4, 5, 0);
		arrow.LookAt(target);
		// Stretching by the distance from the arrow's origin (1, 1, 0) to the point puts the head
		// on that point.
		arrow.Stretch(Vector3.Distance(arrow.transform.position, target));
		Assert.True(Vector3.Distance(arrow.head.transform.position, target) < 1e-3f, arrow.head.transform.position.ToString());
		Host.Build(() => { arrow.LookAt(new Vector3(1, -2, 3)); arrow.Stretch(2); });
		// From (1, 1, 0) toward (1, -2, 3) the direction is (0, -3, 3) normalized, and a stretch
		// of 2 puts the head two units along it.
		Assert.True(Vector3.Distance(arrow.head.transform.position, new Vector3(1, 1, 0) + new Vector3(0, -3, 3).normalized * 2) < 1e-3f);
	}

	[Fact]
	public void IsConditionMatchesAllTheConditionOrNothing()
	{
		Host.Reset();
		Level level = new GameObject("L").AddComponent<Level>();
		// All in the list matches any condition, a list of named conditions matches only its
		// members, and an empty list matches nothing, not even All.
		level.conditions = new[] { ResearchCondition.All };
		Assert.True(level.IsCondition(ResearchCondition.Observational));
		level.conditions = new[] { ResearchCondition.Control, ResearchCondition.Interactive };
		Assert.True(level.IsCondition(ResearchCondition.Interactive));
		Assert.False(level.IsCondition(ResearchCondition.Observational));
		level.conditions = new ResearchCondition[0];
		Assert.False(level.IsCondition(ResearchCondition.All));
		Harness.NoScriptThrew();
	}
}
