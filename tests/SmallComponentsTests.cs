// J24 CroutineTest, J25 TabbedMenuScript, J16 CheckforNetworkConnection on the engine stand-in.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SmallComponentsTests
{
	[Fact]
	public void CoroutineTestSetsFlagsThenResetsAndLogsThemTenSecondsLater()
	{
		World.Fresh();
		Animator anim = new GameObject("dummyTile").AddComponent<Animator>();
		new GameObject("test").AddComponent<CroutineTest>().dummyTile = anim.transform;
		Engine.Frame();
		Assert.True(anim.GetBool("cloudScaleUp") && anim.GetBool("cloudStatic") && anim.GetBool("cloudBurst"));
		Engine.Run(9.9f);
		Assert.True(anim.GetBool("cloudBurst"));
		Engine.Run(0.2f);
		Assert.False(anim.GetBool("cloudScaleUp") || anim.GetBool("cloudStatic") || anim.GetBool("cloudBurst"));
		Assert.True(World.Logged("cloudBurst , True") && World.Logged("cloudBurst , False"));
		Engine.Run(5f);
		Assert.True(anim.GetBool("matchScale2"));
	}

	[Fact]
	public void TabSpriteFollowsItsToggle()
	{
		World.Fresh();
		Sprite normal = Sprite.Create(new Texture2D(1, 1, TextureFormat.ARGB32, false), new Rect(0, 0, 1, 1), Vector2.one);
		Sprite hilight = Sprite.Create(new Texture2D(1, 1, TextureFormat.ARGB32, false), new Rect(0, 0, 1, 1), Vector2.one);
		Image target = new GameObject("target").AddComponent<Image>();
		GameObject tab = new GameObject("tab");
		Toggle toggle = tab.AddComponent<Toggle>();
		TabbedMenuScript menu = tab.AddComponent<TabbedMenuScript>();
		menu.targetSprite = target.gameObject;
		menu.normal = normal;
		menu.hilight = hilight;
		toggle.isOn = true;
		Engine.Frame();
		Assert.Same(hilight, target.sprite);
		toggle.isOn = false;
		Engine.Frame();
		Assert.Same(normal, target.sprite);
	}

	[Fact]
	public void NetworkCheckLogsWhetherTheAddressAnswers()
	{
		World.Fresh();
		new GameObject("net").AddComponent<CheckforNetworkConnection>().pingAddress = "127.0.0.1";
		Assert.True(Engine.RunUntil(() => World.Logged("net Available"), 5f));
		Assert.False(World.Logged("no net Available"));

		World.Fresh();
		// an address that cannot be pinged: no answer comes, and the check gives up after 5 s
		new GameObject("net").AddComponent<CheckforNetworkConnection>().pingAddress = "";
		Engine.Run(4.8f);
		Assert.False(World.Logged("net Available"));
		Engine.Run(0.4f);
		Assert.True(World.Logged("no net Available"));
	}
}
