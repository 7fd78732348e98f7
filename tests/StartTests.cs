/*
 * Starts the splash movie scene, checks that its controller is attached, and checks that pressing
 * on_next moves on to elsator_begin.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void the_first_scene_starts_its_controller ()
	{
		using (Run run = new Run ("elsator_splash_movie")) {
			run.cmd ("frames 3");
			Assert.Equal ("elsator_splash_movie", UnityEngine.Application.loadedLevelName);
			Assert.NotNull (UnityEngine.GameObject.Find ("elsator_splash_movie").GetComponent<elsator_splash_movie> ());
			// its own on_start registered on_next, which moves on to elsator_begin
			run.cmd ("press on_next", "frames 2");
			Assert.Equal ("elsator_begin", UnityEngine.Application.loadedLevelName);
		}
	}
}
