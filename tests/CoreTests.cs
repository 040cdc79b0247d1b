// The event relay every script talks through, the music manager's volume, and the maths of the
// patrol viewer.
using System.Collections.Generic;
using Xunit;

public class CoreTests : GameTest
{
	/// <summary>
	/// Recorder logs the type of each event it receives, then runs the optional callback. A test
	/// can count deliveries and also act from inside a dispatch.
	/// </summary>
	class Recorder : IGMEventListener
	{
		public readonly List<string> Seen = new List<string>();
		public string Name;
		public System.Action<GMEvent> OnEvent;
		public void EventFired(GMEvent e)
		{
			Seen.Add(e.EventType);
			if (OnEvent != null) OnEvent(e);
		}
	}

	[Fact]
	public void EventRelayCallsListenersInOrderOnceEachAndIgnoresNull()
	{
		List<string> order = new List<string>();
		Recorder a = new Recorder(), b = new Recorder();
		a.OnEvent = e => order.Add("a");
		b.OnEvent = e => order.Add("b");
		GameManager.Instance.RegisterIGMEventListener(a);
		GameManager.Instance.RegisterIGMEventListener(b);
		GameManager.Instance.RegisterIGMEventListener(a);
		GameManager.Instance.RegisterIGMEventListener(null);
		GameManager.Instance.FireEventWithName("Ping", 1, "two");
		Assert.Equal(new[] { "a", "b" }, order);
		// Deregistration is a static call. After it, Pong reaches only b, so a.Seen keeps just
		// Ping.
		GameManager.DeregisterIGMEventListener(a);
		GameManager.Instance.FireEvent(new GMEvent("Pong"));
		Assert.Equal(new[] { "Ping" }, a.Seen);
		Assert.Equal(new[] { "Ping", "Pong" }, b.Seen);
	}

	[Fact]
	public void VolumeScalesThePlayingMusicAndEachNewEffect()
	{
		MusicManager music = MusicManager.Instance;
		music.PlayMusic("Impact Moderato");
		music.Volume = 0.5f;
		Assert.Equal(0.5f, music.GetComponents<UnityEngine.AudioSource>()[0].volume);
		music.PlayEffect("pickup_alt", 0.72f);
		// Worked example: music volume 0.5 times the effect's 0.72 gives 0.36 on the second
		// AudioSource, compared to four decimal places.
		Assert.Equal(0.36f, music.GetComponents<UnityEngine.AudioSource>()[1].volume, 4);
	}

	[Fact]
	public void DeregisteringDuringDispatchAndWithoutManagerIsSafe()
	{
		Recorder a = new Recorder(), b = new Recorder();
		GameManager.DeregisterIGMEventListener(a);
		Assert.False(GameManager.Exists);
		// a removes itself while Once is being dispatched. It never sees Twice, and b still
		// receives later events.
		a.OnEvent = e => GameManager.DeregisterIGMEventListener(a);
		GameManager.Instance.RegisterIGMEventListener(a);
		GameManager.Instance.RegisterIGMEventListener(b);
		GameManager.Instance.FireEventWithName("Once");
		GameManager.Instance.FireEventWithName("Twice");
		Assert.Equal(new[] { "Once" }, a.Seen);
		Assert.Contains("Twice", b.Seen);
	}

	[Fact]
	public void MathsUtilityGivesDivisorsAndMultiples()
	{
		Assert.Equal(6, MathsUtility.GreatestCommonDivisor(54, 24));
		// The sign is ignored: gcd(-54, 24) equals gcd(54, 24), which is 6.
		Assert.Equal(6, MathsUtility.GreatestCommonDivisor(-54, 24));
		Assert.Equal(0, MathsUtility.GreatestCommonDivisor(0, 0));
		Assert.Equal(42, MathsUtility.LeastCommonMultiple(21, 6));
		Assert.Equal(0, MathsUtility.LeastCommonMultiple(0, 6));
		Assert.Equal(63, MathsUtility.LeastCommonMultiple(new[] { 3, 9, 21 }));
		Assert.Equal(12, MathsUtility.LeastCommonMultiple(new[] { 4, 0, 6 }));
		Assert.Equal(0, MathsUtility.LeastCommonMultiple((int[])null));
	}
}
