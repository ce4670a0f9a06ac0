using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void BootBlacksTheScreenWithTheLoadingMarkAndLoadsTitle()
	{
		Play.Start();
		Play.Cmd("frames 1");
		Assert.Equal("Init", Play.State("scene"));
		Assert.NotEmpty(Play.Drawn("tex_w"));
		Assert.NotEmpty(Play.Drawn("texLoad"));
		Play.Cmd("frames 2");
		Assert.Equal("Title", Play.State("scene"));
		Assert.Contains("scene Title", Play.Out.ToString());
	}
}
