// J24 CroutineTest and J25 TabbedMenuScript in their scenes, J16 CheckforNetworkConnection on the engine stand-in.
using UnityEngine;
using Xunit;

public class SmallComponentsTests
{
	[Fact]
	public void CoroutineTestSetsFlagsThenResetsAndLogsThemTenSecondsLater()
	{
		World.Fresh();
		World.Run("load CoroutineTest");
		Animator anim = GameObject.Find("DummyTile").GetComponent<Animator>();
		// Right after the load all three cloud flags are set; cloudBurst is still set at 9.9 s and
		// all three are cleared by 10.1 s.
		Assert.True(anim.GetBool("cloudScaleUp") && anim.GetBool("cloudStatic") && anim.GetBool("cloudBurst"));
		World.Run("wait 9.9");
		Assert.True(anim.GetBool("cloudBurst"));
		World.Run("wait 0.2");
		Assert.False(anim.GetBool("cloudScaleUp") || anim.GetBool("cloudStatic") || anim.GetBool("cloudBurst"));
		// Both values of cloudBurst, set and cleared, appear in the log.
		Assert.True(World.Logged("cloudBurst , True") && World.Logged("cloudBurst , False"));
		World.Run("wait 5");
		// By 15.1 s matchScale2 is set as well.
		Assert.True(anim.GetBool("matchScale2"));
	}

	[Fact]
	public void TabSpriteFollowsItsToggle()
	{
		World.Fresh();
		World.Run("load TabbedMenu");
		Assert.Contains("TabbedMenu/Tab1/Background = TabHilight (image)", World.Run("state"));
		World.Run("press TabbedMenu/Tab1");
		Assert.Contains("TabbedMenu/Tab1/Background = TabNormal (image)", World.Run("state"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void NetworkCheckLogsWhetherTheAddressAnswers()
	{
		World.Fresh();
		// The loopback address answers the ping, so the check logs that the network is available.
		new GameObject("net").AddComponent<CheckforNetworkConnection>().pingAddress = "127.0.0.1";
		Assert.True(Engine.RunUntil(() => World.Logged("net Available"), 5f));
		Assert.False(World.Logged("no net Available"));

		World.Fresh();
		// an address that cannot be pinged: no answer comes, and the check gives up after 5 s
		new GameObject("net").AddComponent<CheckforNetworkConnection>().pingAddress = "";
		// The empty address gets no answer, and the "no net" line appears between 4.8 s and 5.2 s.
		Engine.Run(4.8f);
		Assert.False(World.Logged("net Available"));
		Engine.Run(0.4f);
		Assert.True(World.Logged("no net Available"));
	}
}
