using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class LightningScratchTests
{
	ITestOutputHelper o; public LightningScratchTests(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Scratch()
	{
		Harness.Start(1);
		Harness.GoToSection("Lightning");
		for (int i = 0; i < 5; i++) Harness.Run("wait 0.6", "key PageDown");
		LightningLevel level = (LightningLevel)Game.instance.levels[Scenes.Section("Lightning")];
		Harness.Run("wait 1.1");
		level.secondsRemaining = 12;
		level.cloudChargePoint.numberOfNegatives = 5;
		Harness.Run("world -1.5 -2.5", "frames 1");
		o.WriteLine("cloud " + level.cloudChargePoint.charge + " secs " + level.secondsRemaining);
		foreach (SL_Ion i in level.universe.particles) o.WriteLine(i.transform.parent.name + " " + i.charge + " " + i.transform.position);
		o.WriteLine(Host.ScreenText());
		var tree = Host.Find("Tree");
		o.WriteLine(tree.transform.parent.name + " " + tree.GetComponent<Renderer>().material.mainTexture.name + " " + tree.GetComponent<LL_ShockableObject>().shockedTexture.name);
		o.WriteLine(string.Join(" ", Harness.Events().Where(e => e != "LL_CursorLocation")));
		o.WriteLine(string.Join("\n", Host.Logs.Skip(Host.Logs.Count - 10)));
		o.WriteLine(string.Join("\n", Host.Errors));
	}
}
