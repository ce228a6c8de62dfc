using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests
{
	ITestOutputHelper o; public ScratchTests(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Scratch()
	{
		Game.Load("Tutorial");
		tutorial t = Game.Find<tutorial>("Tutorial");
		int last = -5;
		for (int i = 0; i < 5000 && World.loadedLevel == "Tutorial"; i++)
		{
			Game.Run(0.02f);
			int s = (int)Game.Field(t, "stage");
			if (s != last) { o.WriteLine(Time.time + " stage " + s + " " + t.instructionSprite.text.Replace("\n"," / ")); last = s; }
			if (Time.time > 91.5f && Time.time < 92.5f) o.WriteLine(Time.time + " " + string.Join(",", World.Scene().Where(g => g.GetComponent<bonusFromPool>() != null).Select(g => g.transform.position.ToString())));
			if (s == 8) foreach (targetManager m in World.Scene().Select(g => g.GetComponent<targetManager>()).Where(m => m != null && m.name.StartsWith("Tut"))) m.InstantKill();
		}
		o.WriteLine(World.loadedLevel + " stage " + Game.Field(t, "stage") + " t " + Time.time);
	}
}
