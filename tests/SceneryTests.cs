/*
 * Tests each scenery script on a few objects made by hand, driving it with engine frames, waits
 * and the same messages the game sends, such as OnReset, OnStartGameplay, OnHit and OnTriggerHit.
 * Make places a new object, and Anim adds an Animation that does not play by itself, with named
 * clips of one length. Script adds the component inside Engine.Build and sets its fields there, so
 * Awake sees them. Send uses DontRequireReceiver, so objects without that handler are skipped.
 * Sounds filters the printed lines by sound-name prefix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's scenery scripts, each built with its few objects (Awake after the fields are set,
/// as a scene load does) and driven with the messages the game sends.
/// </summary>
public class SceneryTests : Harness
{
	static Vector3 V(float x, float y, float z)
	{
		return new Vector3(x, y, z);
	}

	static GameObject Make(string name, Vector3 position = default(Vector3), GameObject parent = null, string tag = null)
	{
		GameObject go = Scenes.Make(name, parent, tag);
		go.transform.position = position;
		return go;
	}

	static Animation Anim(GameObject go, float length, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		anim.playAutomatically = false;
		Scenes.AddClips(anim, length, clips);
		return anim;
	}

	static T Script<T>(GameObject go, Action<T> set) where T : MonoBehaviour
	{
		T script = null;
		// The setter runs inside Build, before Awake, as the fields of a loaded scene would be.
		Engine.Build(() => { script = go.AddComponent<T>(); set(script); });
		return script;
	}

	static void Send(string message, params GameObject[] targets)
	{
		foreach(GameObject go in targets)
			go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		// Compares by distance, so a float that is off by a tiny amount still passes, and a
		// failure prints both vectors.
		Assert.True((expected - actual).magnitude < tolerance, expected + " != " + actual);
	}

	List<string> Sounds(string prefix)
	{
		return printed.FindAll(line => line.StartsWith("sound: " + prefix));
	}

	[Fact]
	public void BoatWaterfallAppearsAfterItsHitsAndDelayThenLoops()
	{
		GameObject boat = Make("Boat", V(1, 2, 3));
		Animation anim = Anim(boat, 1, "boat_start", "boat_loop");
		Script<BoatWaterfall>(boat, s => { s.animComp = anim; s.startClip = anim["boat_start"].clip; s.loopClip = anim["boat_loop"].clip; s.targetHitsToActivate = 2; });
		Send("OnReset", boat);
		Send("OnStartGameplay", boat);
		// One hit of the two needed leaves the boat parked at y -50. The second hit, a white one,
		// counts as well.
		Send("OnRedHit", boat);
		Engine.Wait(1);
		Assert.Equal(-50, boat.transform.position.y);
		Send("OnWhiteHit", boat);
		Engine.Wait(0.4f);
		// The boat comes back after a delay between 0.4 and 0.6 s, plays its start clip, and loops
		// once the 1 s start clip is over.
		Assert.Equal(-50, boat.transform.position.y);
		Engine.Wait(0.2f);
		Near(V(1, 2, 3), boat.transform.position);
		Assert.True(anim.IsPlaying("boat_start"));
		Engine.Wait(1);
		Assert.True(anim.IsPlaying("boat_loop"));
	}

	[Fact]
	public void ButterflyFliesBetweenWaypointsWithABobAndFireflyBlinks()
	{
		Transform[] points = { Make("wp0").transform, Make("wp1", V(12, 0, 0)).transform, Make("wp2", V(0, 0, 12)).transform };
		GameObject fly = Make("Butterfly"), firefly = Make("Firefly");
		Animation wings = Anim(Make("mesh", default(Vector3), fly), 1, "fly");
		Script<Butterfly>(fly, s => s.waypoints = points);
		Script<Butterfly>(firefly, s => { s.waypoints = points; s.insectType = Butterfly.InsectType.firefly; });
		HashSet<int> visited = new HashSet<int>();
		HashSet<float> scales = new HashSet<float>();
		float low = 9, high = -9;
		// Counts a waypoint as visited when the butterfly passes within 3.5 units of it. It also
		// tracks the height range to show the bob, and records every scale the firefly takes.
		for(int frame = 0; frame < 3000; frame++)
		{
			Engine.Frame();
			for(int i = 0; i < 3; i++)
				if((fly.transform.position - points[i].position).magnitude < 3.5f)
					visited.Add(i);
			low = Math.Min(low, fly.transform.position.y);
			high = Math.Max(high, fly.transform.position.y);
			scales.Add(firefly.transform.localScale.x);
		}
		Assert.Equal(3, visited.Count);
		Assert.True(high - low > 1, "no bob");
		Assert.InRange(wings["fly"].speed, 6.05f, 9.25f);
		// The firefly blinks only between full scale and 0.75.
		Assert.Equal(new HashSet<float> { 1, 0.75f }, scales);
	}

	[Fact]
	public void FanTriggerOpensTheFanWhichClosesInStagesAndAHitOnTheFanSendsTheTriggerAway()
	{
		GameObject fan = Make("Fan"), red = Make("red", default(Vector3), fan), small = Make("red_small", default(Vector3), fan);
		red.active = small.active = false;
		Animation fanAnim = Anim(fan, 1, "open_fan", "close_fan");
		AudioSource source = fan.AddComponent<AudioSource>();
		GameObject root = Make("FanTriggerRoot", V(3, 0, 0)), trigger = Make("trigger", V(3, 0, 0), root);
		Animation triggerAnim = trigger.AddComponent<Animation>();
		// 70 frames at 30 per second, about 2.33 s.
		triggerAnim.clip = new AnimationClip("fan_trigger", 70 / 30.0f);
		Script<AnimEvents>(fan, s => { s.audioSources = new[] { source }; s.audioClips = new[] { Scenes.Sound("fan_loop"), Scenes.Sound("fan_open"), Scenes.Sound("fan_close") }; });
		Script<Fan>(fan, s => { s.redCollider = red; s.redColliderSmall = small; });
		Script<FanTrigger>(trigger, s => s.fan = fan);
		Engine.Frame();
		// The broadcast reaches the trigger below the root. On the next frame the trigger and the
		// fan open, both red colliders turn on, and fan_open sounds once.
		root.BroadcastMessage("OnHit");
		Engine.Frame();
		Assert.True(triggerAnim.IsPlaying("openFanTrigger") && fanAnim.IsPlaying("open_fan"));
		Assert.True(red.active && small.active);
		Assert.Single(Sounds("fan_open"));
		// By 2.8 s both are closing. The large collider goes off 0.45 s later, and the small one
		// after another 0.3 s.
		Engine.Wait(2.8f);
		Assert.True(triggerAnim.IsPlaying("closeFanTrigger") && fanAnim.IsPlaying("close_fan"));
		Assert.Single(Sounds("fan_close"));
		Assert.True(red.active && small.active);
		Engine.Wait(0.45f);
		Assert.True(!red.active && small.active);
		Engine.Wait(0.3f);
		Assert.False(small.active);
		root.BroadcastMessage("OnHit");
		// A hit on the fan sends the trigger's root down to (0, -10, 0) and stops the trigger
		// clip.
		Send("OnHit", fan);
		Near(V(0, -10, 0), root.transform.position);
		Assert.False(triggerAnim.isPlaying);
	}

	[Fact]
	public void SpecialFanAndUmbrellaFollowTheirHolderUntilHitAndTheFanTakesOneHitPerReset()
	{
		GameObject holder = Make("Holder", V(1, 2, 3)), fan = Make("SpecialFan"), umbrella = Make("Umbrella");
		GameObject red = Make("red", default(Vector3), fan), small = Make("red_small", default(Vector3), fan);
		red.active = small.active = false;
		Anim(fan, 1, "open_fan", "close_fan");
		GameObject trigger = Make("FanTrigger");
		trigger.AddComponent<Animation>().clip = new AnimationClip("fan_trigger", 70 / 30.0f);
		// A 90 degree extra turn points the fan down, (0, -1, 0).
		Script<FanSpecial>(fan, s => { s.redCollider = red; s.redColliderSmall = small; s.followTr = holder.transform; s.extraRotationAngle = 90; });
		Script<FanTrigger>(trigger, s => s.fan = fan);
		Script<Umbrella>(umbrella, s => s.followTr = holder.transform);
		Engine.Frame();
		Near(V(1, 2, 3), fan.transform.position);
		Near(V(0, -1, 0), fan.transform.forward);
		Near(V(1, 2, 3), umbrella.transform.position);
		Send("OnHit", trigger);
		Assert.True(red.active && small.active);
		// Hitting the fan moves its trigger away. The trigger is moved back by hand, and a second
		// hit on the fan leaves it there: only one hit per reset moves it.
		Send("OnHit", fan, umbrella);
		Near(V(0, -10, 0), trigger.transform.position);
		trigger.transform.position = Vector3.zero;
		Send("OnHit", fan);
		Near(Vector3.zero, trigger.transform.position);
		// After a hit, neither object follows the holder. After OnReset both follow it again.
		holder.transform.position = V(5, 5, 5);
		Engine.Frame();
		Near(V(1, 2, 3), fan.transform.position);
		Near(V(1, 2, 3), umbrella.transform.position);
		Send("OnReset", fan, umbrella);
		Engine.Frame();
		Near(V(5, 5, 5), fan.transform.position);
		Near(V(5, 5, 5), umbrella.transform.position);
	}

	[Fact]
	public void WaterTubRaisesWaterAndBoatsOneStepAfterATriggerHitAndResetPutsTheWaterBack()
	{
		GameObject tub = Make("Tub", V(0, 0.8f, 0)), boat1 = Make("Boat1", V(1, 1, 0)), boat2 = Make("Boat2", V(-1, 1, 0));
		Script<WaterTub>(tub, s => { s.boat1 = boat1; s.boat2 = boat2; });
		Send("OnTriggerHit", tub);
		Engine.Wait(1);
		// One second after the hit the water has not moved. By 2.2 s it has risen about 0.12, and
		// each boat has risen by the same amount.
		Assert.Equal(0.8f, tub.transform.position.y);
		Engine.Wait(1.2f);
		Assert.InRange(tub.transform.position.y, 0.92f, 0.923f);
		Near(V(1, 1.12f, 0), boat1.transform.position, 0.003f);
		Near(V(-1, 1.12f, 0), boat2.transform.position, 0.003f);
		Send("OnReset", tub);
		// Reset lowers the water back to its start height within 2 s.
		Engine.Wait(2);
		Near(V(0, 0.8f, 0), tub.transform.position, 0.0001f);
	}

	[Fact]
	public void WheelStartsASecondAfterATriggerHitAndItsLanternFollowsTheHandleUntilHit()
	{
		GameObject wheel = Make("Wheel"), handle = Make("handle", V(0, 1, 0), wheel), lantern = Make("Lantern");
		Animation anim = Anim(wheel, 1, "wheelStart", "wheelLoop");
		AudioSource source = wheel.AddComponent<AudioSource>();
		Script<Wheel>(wheel, s => { s.wheelSource = source; s.wheelClip = Scenes.Sound("wheel"); });
		Script<WheelLantern>(lantern, s => { s.handleTr = handle.transform; s.followRotation = true; });
		Engine.Frame();
		Near(V(0, 1, 0), lantern.transform.position);
		Send("OnTriggerHit", wheel);
		// The start waits about a second after the trigger hit. The start clip, the source and one
		// wheel sound begin between 0.9 and 1.1 s, and the loop clip takes over 1.5 s later.
		Engine.Wait(0.9f);
		Assert.False(anim.isPlaying);
		Engine.Wait(0.2f);
		Assert.True(anim.IsPlaying("wheelStart") && source.isPlaying);
		Assert.Single(Sounds("wheel"));
		Engine.Wait(1.5f);
		Assert.True(anim.IsPlaying("wheelLoop"));
		// Turning the wheel 90 degrees about z carries the handle from (0, 1, 0) to (-1, 0, 0).
		// The lantern follows it, and with followRotation its right axis turns to point up.
		wheel.transform.rotation = Quaternion.Euler(0, 0, 90);
		Engine.Frame();
		Near(V(-1, 0, 0), lantern.transform.position);
		Near(V(0, 1, 0), lantern.transform.rotation * Vector3.right);
		// Once hit, the lantern stays put while the wheel turns back. OnReset to both makes it
		// follow again and stops the wheel.
		Send("OnHit", lantern);
		wheel.transform.rotation = Quaternion.identity;
		Engine.Frame();
		Near(V(-1, 0, 0), lantern.transform.position);
		Send("OnReset", wheel, lantern);
		Engine.Frame();
		Near(V(0, 1, 0), lantern.transform.position);
		Assert.False(source.isPlaying || anim.isPlaying);
		// A reset within the second after a trigger hit cancels the start.
		Send("OnTriggerHit", wheel);
		Send("OnReset", wheel);
		Engine.Wait(1.2f);
		Assert.False(source.isPlaying || anim.isPlaying);
	}

	[Fact]
	public void ClosetCarpDragonAndBambooWallStartTheirClipsAtTheirPoints()
	{
		GameObject closet = Make("Closet"), carp = Make("Carp"), dragon = Make("Dragon"), bamboo = Make("BambooWall");
		Animation closetAnim = Anim(closet, 2, "closet"), carpAnim = Anim(carp, 4, "carp"), dragonAnim = Anim(dragon, 4, "dragon"), bambooAnim = Anim(bamboo, 2, "bamboo_wall");
		Script<Closet>(closet, s => { s.clip = Scenes.Sound("closet_creak"); s.startNormalizedTime = 0.3f; s.animSpeed = 2; });
		Script<Carp>(carp, s => { });
		Script<Dragon>(dragon, s => { });
		Script<BambooWall>(bamboo, s => s.animComp = bambooAnim);
		Engine.Frame();
		// On OnInitSession the closet starts at 0.3 at speed 2 with one creak, and the carp starts
		// at 0.15. The dragon waits until OnStartGameplay and then starts at 0.95.
		Send("OnInitSession", closet, carp, dragon, bamboo);
		Assert.True(closetAnim.IsPlaying("closet") && carpAnim.IsPlaying("carp") && !dragonAnim.isPlaying);
		Assert.Equal(0.3f, closetAnim["closet"].normalizedTime, 3);
		Assert.Equal(2, closetAnim["closet"].speed);
		Assert.Equal(0.15f, carpAnim["carp"].normalizedTime, 3);
		Assert.Single(Sounds("closet_creak"));
		Send("OnStartGameplay", closet, carp, dragon, bamboo);
		Assert.True(dragonAnim.IsPlaying("dragon"));
		Assert.Equal(0.95f, dragonAnim["dragon"].normalizedTime, 3);
		bambooAnim.Play("bamboo_wall");
		Engine.Wait(0.5f);
		// Reset stops the bamboo wall and rewinds it to 0. It also stops the closet's AudioSource,
		// which the script itself adds, since the test adds none.
		Send("OnReset", closet, carp, dragon, bamboo);
		Assert.False(bambooAnim.isPlaying);
		Assert.Equal(0, bambooAnim["bamboo_wall"].normalizedTime);
		Assert.False(closet.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void WaterfallTrunksFreezeOnResetAndTheirSoundStepsUpWithEachRedHit()
	{
		GameObject trunks = Make("Trunks");
		Animation trunk1 = Anim(Make("trunk_1", default(Vector3), trunks), 1, "trunk_fall_1"), trunk2 = Anim(Make("trunk_2", default(Vector3), trunks), 1, "trunk_fall_2");
		ParticleSystem splash = Make("splash", default(Vector3), trunks).AddComponent<ParticleSystem>();
		AudioSource source = trunks.AddComponent<AudioSource>();
		splash.Play();
		Script<WaterfallTrunk>(trunks, s => { s.trunkAnims = new[] { trunk1, trunk2 }; s.trunkParticles = new[] { splash }; s.source = source; s.clips = new[] { Scenes.Sound("trunk_1"), Scenes.Sound("trunk_2") }; });
		// Half a second after the reset, both fall clips still count as playing, but trunk 2 is
		// still at time 0 and the splash has stopped.
		Send("OnReset", trunks);
		Engine.Wait(0.5f);
		Assert.True(trunk1.IsPlaying("trunk_fall_1") && trunk2.IsPlaying("trunk_fall_2") && !splash.isPlaying);
		Assert.Equal(0, trunk2["trunk_fall_2"].normalizedTime);
		// Gameplay stops both clips and sets the speed back to 1.
		Send("OnStartGameplay", trunks);
		Assert.False(trunk1.isPlaying || trunk2.isPlaying);
		Assert.Equal(1, trunk1["trunk_fall_1"].speed);
		Send("OnRedHit", trunks);
		Send("OnRedHit", trunks);
		Send("OnRedHit", trunks);
		// The clip index steps up with each red hit and stays on the last clip once there are no
		// more.
		Assert.Equal(new[] { "sound: trunk_1", "sound: trunk_2", "sound: trunk_2" }, Sounds("trunk"));
		Send("OnReset", trunks);
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void WaterfallScrollsItsTextureAndRainFollowsTheCamera()
	{
		GameObject camera = Make("MainCamera", V(0, 1.6f, 0), null, "MainCamera"), water = Make("water"), waterfall = Make("Waterfall"), rain = Make("Rain");
		Renderer renderer = water.AddComponent<Renderer>();
		rain.AddComponent<ParticleSystem>();
		Script<Waterfall>(waterfall, s => s.waterfallTransform = water.transform);
		Script<Rain>(rain, s => s.cameraOffset = V(0, 5, 2));
		Engine.Wait(1);
		// After one second the texture offset has scrolled to 0.22 in y.
		Assert.Equal(0.22f, renderer.material.GetTextureOffset("_MainTex").y, 3);
		camera.transform.position = V(10, 1.6f, 0);
		Engine.Frame();
		// Rain keeps its (0, 5, 2) offset from the object tagged MainCamera and faces straight
		// down.
		Near(V(10, 6.6f, 2), rain.transform.position);
		Near(V(0, -1, 0), rain.transform.forward);
	}

	[Fact]
	public void FallingIntoWaterSplashesOnceASecondAtMostAndEffectsGoAfterFiveSeconds()
	{
		GameObject effects = Make("EffectsManager", default(Vector3), null, "EffectsManager"), splashSound = Make("ObjectFallenSoundEffect"), water = Make("Water");
		BoxCollider box = water.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// The water box reaches y 0.5. The first stone's bottom starts at 2.9 and, at 2 units a
		// second without gravity, meets the water after about 1.2 s. The second stone follows
		// about 0.25 s later, yet only one splash sounds.
		box.size = V(10, 1, 10);
		foreach(Vector3 start in new[] { V(0, 3, 0), V(2, 3.5f, 0) })
		{
			GameObject stone = Make("Stone", start);
			stone.AddComponent<BoxCollider>().size = V(0.2f, 0.2f, 0.2f);
			Rigidbody body = stone.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.velocity = V(0, -2, 0);
		}
		Script<BM3_FxManager>(effects, s => { s.grassFx = Scenes.Prefab("fxGrass"); s.waterBigFx = Scenes.Prefab("fxWaterBig"); s.petalFlow = Scenes.Prefab("fxPetalFlow"); });
		Script<WaterSplashEffects>(splashSound, s => { s.waterFxAudioClip = Scenes.Sound("water_splash"); s.objectGroundedFxAudioClip = Scenes.Sound("ground_hit"); });
		Script<WaterManager>(water, s => { });
		Engine.Wait(1.5f);
		Assert.Single(Sounds("water_splash"));
		// The big splash sits near y 0.18, and the splash sound object near y 0.58.
		Assert.InRange(GameObject.Find("fxWaterBig(Clone)").transform.position.y, 0.16f, 0.2f);
		Assert.InRange(splashSound.transform.position.y, 0.56f, 0.6f);
		effects.SendMessage("PlayFx", new BM3_FxManager.FxParams(BM3_FxManager.FxType.Grass, V(4, 0, 4)));
		Near(V(4, 0, 4), GameObject.Find("fxGrass(Clone)").transform.position);
		effects.SendMessage("PlayFx", new BM3_FxManager.FxParams(BM3_FxManager.FxType.PetalFlow, V(6, 0, 6)));
		Near(V(6, 0, 6), GameObject.Find("fxPetalFlow(Clone)").transform.position);
		splashSound.SendMessage("PlayGroundSoundEffect", V(1, 0, 1));
		Assert.Single(Sounds("ground_hit"));
		// The water effect is still there about 3.3 s after it appears and gone about 2 s later.
		// The grass effect, made at 1.5 s, is gone by 8.5 s.
		Engine.Wait(3);
		Assert.NotNull(GameObject.Find("fxWaterBig(Clone)"));
		Engine.Wait(2);
		Assert.Null(GameObject.Find("fxWaterBig(Clone)"));
		Engine.Wait(2);
		Assert.Null(GameObject.Find("fxGrass(Clone)"));
	}

	[Fact]
	public void EffectOnHitPlaysItsEffectBelowTheHitWithItsSound()
	{
		GameObject lamp = Make("Lamp");
		AudioSource source = lamp.AddComponent<AudioSource>();
		Script<EffectOnHit>(lamp, s => { s.effectToPlayOnHit = Scenes.Prefab("fxPaper"); s.source = source; s.clip = Scenes.Sound("paper_hit"); });
		Engine.Frame();
		lamp.SendMessage("OnHit", new RaycastHit { point = V(1, 2, 3) });
		// The effect is placed 0.8 below the hit point, (1, 2, 3) becoming (1, 1.2, 3), and is
		// gone after 5 s.
		Near(V(1, 1.2f, 3), GameObject.Find("fxPaper(Clone)").transform.position);
		Assert.Single(Sounds("paper_hit"));
		Engine.Wait(5);
		Assert.Null(GameObject.Find("fxPaper(Clone)"));
	}

	[Fact]
	public void AmbientPlaysOnceOrLoopsAndBirdsSingEveryTenToTwentySecondsOfASession()
	{
		GameObject ambient = Make("Ambient"), birds = Make("Birds");
		AudioSource[] sources = { birds.AddComponent<AudioSource>(), Make("b2", default(Vector3), birds).AddComponent<AudioSource>() };
		Script<AmbientSounds>(ambient, s => s.ambientSoundToPlay = Scenes.Sound("river", 2));
		Script<BirdsSounds>(birds, s => { s.birdsSources = sources; s.birdsClips = new[] { Scenes.Sound("bird_1"), Scenes.Sound("bird_2") }; });
		// The clip lasts 2 s. The one-shot has stopped by 2.5 s, while the loop is still playing,
		// and each start prints one river line.
		Send("PlayOneShotAmbient", ambient);
		Engine.Wait(2.5f);
		Assert.False(ambient.GetComponent<AudioSource>().isPlaying);
		Send("PlayLoopAmbient", ambient);
		Engine.Wait(2.5f);
		Assert.True(ambient.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(2, Sounds("river").Count);
		Engine.Wait(20);
		Assert.Empty(Sounds("bird_"));
		// Birds stay silent until OnInitSession. The first one sings between 9.9 and 20.1 s after
		// it, and OnReset stops any more for the next 25 s.
		Send("OnInitSession", birds);
		Engine.Wait(9.9f);
		Assert.Empty(Sounds("bird_"));
		Engine.Wait(10.2f);
		Assert.Single(Sounds("bird_"));
		Send("OnReset", birds);
		Engine.Wait(25);
		Assert.Single(Sounds("bird_"));
	}

	[Fact]
	public void AnimEventsPlayEmittersAndSoundsByNameIndexAndPair()
	{
		GameObject bird = Make("Bird");
		ParticleSystem[] emitters = { Make("feathers", default(Vector3), bird).AddComponent<ParticleSystem>(), Make("feathers", default(Vector3), bird).AddComponent<ParticleSystem>(), Make("dust", default(Vector3), bird).AddComponent<ParticleSystem>() };
		AudioSource[] sources = { bird.AddComponent<AudioSource>(), Make("wing", default(Vector3), bird).AddComponent<AudioSource>(), Make("single", default(Vector3), bird).AddComponent<AudioSource>() };
		Script<AnimEvents>(bird, s => { s.emitters = emitters; s.audioSources = new[] { sources[0], sources[1] }; s.audioClips = new[] { Scenes.Sound("flap"), Scenes.Sound("tweet") }; s.singleSource = sources[2]; s.singleClip = new[] { Scenes.Sound("caw"), Scenes.Sound("hoot") }; });
		printed.Clear();
		// Every emitter with that name plays, so both feathers emitters start and dust does not.
		bird.SendMessage("PlayEmitter", "feathers");
		Assert.True(emitters[0].isPlaying && emitters[1].isPlaying && !emitters[2].isPlaying);
		bird.SendMessage("PlaySingleSource", "hoot");
		// "1,0" plays clip 0, flap, on source 1. Source 0 keeps no clip.
		bird.SendMessage("PlaySourceSound", "1,0");
		Assert.Equal(new[] { "sound: hoot", "sound: flap" }, printed.FindAll(line => line.StartsWith("sound: ")));
		Assert.Null(sources[0].clip);
		// Index 1 prints tweet twice.
		bird.SendMessage("PlaySound", 1);
		Assert.Equal(2, Sounds("tweet").Count);
		Send("OnReset", bird);
		Assert.False(emitters[0].isPlaying || emitters[1].isPlaying);
	}

	[Fact]
	public void CameraInterpolatorBlendsFromTheOldPoseToTheNewOne()
	{
		GameObject camera = Make("Camera");
		CameraInterpolator interpolator = Script<CameraInterpolator>(camera, s => { });
		Vector3 from = V(10, 1.6f, -5), to = V(0, 1.6f, 0);
		// Begins blending from the given old pose, with 2 as its last argument.
		interpolator.StartInterpolation(from, Quaternion.Euler(0, 90, 0), 2);
		for(int frame = 1; frame <= 26; frame++)
		{
			// The pose is set back to the target before every frame, as a camera script would set
			// it. After the first frame the camera stands 4 percent of the way from the old pose.
			// By frame 26 it has reached the target, and a later move is no longer blended.
			camera.transform.position = to;
			camera.transform.rotation = Quaternion.identity;
			Engine.Frame();
			if(frame == 1)
				Near(Vector3.Lerp(from, to, 0.04f), camera.transform.position);
		}
		Near(to, camera.transform.position);
		Near(Vector3.forward, camera.transform.forward);
		camera.transform.position = V(3, 3, 3);
		Engine.Frame();
		Near(V(3, 3, 3), camera.transform.position);
	}
}
