using UnityEngine;
using Xunit;

public class ColorSchemeTests : World
{
	[Fact]
	public void RunSchemeGivesItsColoursAndMagentaForAnUnknownKey () {
		LoadGameplay ();
		ColorSchemes schemes = ColorSchemes.colorSchemes;

		schemes.SetColorScheme ("stage02", "stage01");

		Color tracer = schemes.GetColor ("tracer");
		Assert.NotEqual (Color.magenta, tracer);
		Assert.Equal (1f, tracer.a);
		Assert.NotEqual (tracer, schemes.GetColor ("tracer", true));
		Assert.Equal (Color.magenta, schemes.GetColor ("noSuchColour"));
	}
}
