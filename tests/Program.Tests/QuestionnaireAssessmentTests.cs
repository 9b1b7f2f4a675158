using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class QuestionnaireAssessmentTests
{
	readonly ITestOutputHelper output;
	public QuestionnaireAssessmentTests(ITestOutputHelper o) { output = o; }

	[Theory]
	[InlineData(ResearchCondition.Interactive)]
	[InlineData(ResearchCondition.Observational)]
	public void Replay(ResearchCondition c)
	{
		Harness.Start(0, c);
		foreach (string line in System.IO.File.ReadAllLines(System.Environment.GetEnvironmentVariable("REPLAY")))
		{
			Harness.Run(line);
			Level cur = Game.instance.levels[Game.instance.currentSection];
			FullScreenQuestionTextbox q = cur as FullScreenQuestionTextbox;
			output.WriteLine(line + "  -> " + cur.name + (q != null ? " page " + q.currentPage + " show " + q.show : ""));
		}
		output.WriteLine(string.Join("\n", Harness.Events()));
		output.WriteLine(string.Join("\n", Host.Errors));
	}
}
