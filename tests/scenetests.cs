using UnityEngine;
using Xunit;

public class scenetests : world {
	[Fact]
	public void the_example_scene_starts_its_scripts() {
		scene.build();
		frames(2);
		msystem robot = Object.FindObjectsOfType<msystem>()[0];
		// mirandamain leaves the simulation stopped, the body takes its default colour and the
		// servo links to the robot's substub.
		Assert.False(Physics.autoSimulation);
		Assert.Equal(198 / 255f, robot.GetComponent<MeshRenderer>().material.color.g, 4);
		Assert.NotNull(robot.GetComponent<substub>().sexternsim);
	}
}
