// The host's part: builds, in code, the objects that the game's scripts look up in the scenes
// (names, tags, components), since the engine scenes and prefabs are not here. Art and sounds are
// blank placeholders with a name and a length.
using UnityEngine;
using pumpkin.swf;

public static class Scenes
{
	public static string[] CameraStates = { "SlideshowCamera", "IdleCamera", "TargetCamera", "HappyCamera", "SecondTargetCamera" };

	public static GameObject Make(string name, GameObject parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		if(parent != null)
			go.transform.parent = parent.transform;
		if(tag != null)
			go.tag = tag;
		return go;
	}

	public static GameObject Prefab(string name)
	{
		return GameObject.CreatePrefab(name);
	}

	public static AudioClip Sound(string name, float length = 1.0f)
	{
		return new AudioClip(name, length);
	}

	public static void AddClips(Animation anim, float length, params string[] names)
	{
		foreach(string name in names)
		{
			anim.AddClip(new AnimationClip(name, length), name);
			if(anim.clip == null)
				anim.clip = anim[name].clip;
		}
	}

	public static BoxCollider Box(string name, GameObject parent, Vector3 localPosition, Vector3 size)
	{
		GameObject go = Make(name, parent);
		go.transform.localPosition = localPosition;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	/// <summary>
	/// The boot scene: the persistent managers, the interface and the UI camera.
	/// </summary>
	public static void BuildBoot()
	{
		GameObject managers = Make("Managers", null, "GameManagers");
		GameObject ui = Make("Interface", managers, "Interface");
		ui.AddComponent<BM3_Interface>();
		Make("UICamera", managers).AddComponent<MovieClipOverlayCameraBehaviour>();

		BM3_GameManager gameManager = managers.AddComponent<BM3_GameManager>();
		gameManager.fxHitCircle_red = Prefab("fxHitCircle_red");
		gameManager.fxHitCircle_white = Prefab("fxHitCircle_white");
		gameManager.fxHitCircle_out = Prefab("fxHitCircle_out");
		gameManager.fxHitLeaves_red = Prefab("fxHitLeaves_red");
		gameManager.fxHitSparkles = Prefab("fxHitSparkles");

		BM3_OffgameSoundsManager offgame = managers.AddComponent<BM3_OffgameSoundsManager>();
		offgame.click = Sound("click", 0.2f);
		offgame.music = Sound("ingame_music", 60.0f);
		offgame.interfaceMusic = Sound("menu_music", 60.0f);
		offgame.endGame = Sound("end_game", 3.0f);

		managers.AddComponent<LocalizationUtils>();
		managers.AddComponent<CheatsManager>();
		managers.AddComponent<NorronorAPIManager>();
	}

	/// <summary>
	/// A level as the scripts expect it: Root with the camera and the player, the flying arrow,
	/// the managers of targets and effects, the ground and three targets 15 units ahead (the mouse
	/// at the screen's centre aims at target_1; x 551 at target_2, x 249 at target_3).
	/// </summary>
	public static void BuildLevel(string levelName)
	{
		GameObject root = Make("Root");
		Make("TargetsManager", root, "TargetsManager").AddComponent<TargetsManager>();
		Make("ArrowsContainer", root, "ArrowsContainer");

		BM3_FxManager fx = Make("EffectsManager", root, "EffectsManager").AddComponent<BM3_FxManager>();
		fx.grassFx = Prefab("fxGrass");
		fx.grassPuff = Prefab("fxGrassPuff");
		fx.brownPuff = Prefab("fxBrownPuff");
		fx.waterBigFx = Prefab("fxWaterBig");
		fx.waterDrops = Prefab("fxWaterDrops");
		fx.petalFlow = Prefab("fxPetalFlow");

		root.AddComponent<LevelRoot>();
		root.AddComponent<BM3_Inputs>();
		ArrowsManager arrows = root.AddComponent<ArrowsManager>();
		arrows.ArrowPrefab = Prefab("ArrowGfx");
		Make("ArrowMdl", arrows.ArrowPrefab);
		arrows.ArrowPrefab.AddComponent<ArrowGraphics>();
		arrows.trailRenderPrefab = Prefab("Trail");

		GameObject cam = Make("MainCamera", root, "MainCamera");
		cam.transform.localPosition = new Vector3(0.0f, 1.6f, 0.0f);
		cam.AddComponent<Camera>();
		Animation camAnim = cam.AddComponent<Animation>();
		for(int i = 1; i <= 30; i++)
			AddClips(camAnim, 5.0f, "camera_anim_" + i);
		FiniteStateMachine camFsm = cam.AddComponent<FiniteStateMachine>();
		camFsm.stateNames = CameraStates;
		cam.AddComponent<BM3_CameraManager>();
		cam.AddComponent<CameraInterpolator>();
		cam.AddComponent<BM3_CameraStates>();
		BM3_SoundsManager sounds = cam.AddComponent<BM3_SoundsManager>();
		sounds.arrowWater = Sound("arrow_water");
		sounds.arrowGround = Sound("arrow_ground");
		sounds.launchArrow = Sound("launch_arrow");
		sounds.miis = Sound("miss");
		sounds.drawnBow = Sound("drawn_bow", 0.7f);
		sounds.loopBow = Sound("loop_bow");
		sounds.water = Sound("water");
		sounds.softRain = Sound("soft_rain");
		sounds.hardRain = Sound("hard_rain");
		sounds.wind = Sound("wind");
		sounds.hurryUp = Sound("hurry_up", 2.0f);
		sounds.posJingle = Sound("positive_jingle", 2.0f);
		sounds.negJingle = Sound("negative_jingle", 2.0f);
		sounds.fastShotClips = new AudioClip[] { Sound("fast_shot_1"), Sound("fast_shot_2"), Sound("fast_shot_3") };

		GameObject player = Make("Player", cam, "Player");
		AddClips(player.AddComponent<Animation>(), 0.8f, "idle", "charge", "shoot");
		PlayerAnimations playerAnim = player.AddComponent<PlayerAnimations>();
		playerAnim.fakeArrow = Make("FakeArrow", player);

		GameObject arrow = Make("Arrow", root, "Arrow");
		arrow.AddComponent<Rigidbody>().useGravity = false;
		arrow.AddComponent<ArrowPhysics>();

		Box("Terrain", null, new Vector3(0.0f, -0.5f, 0.0f), new Vector3(200.0f, 1.0f, 200.0f));

		Target first = AddTarget("target_1", new Vector3(0.0f, 1.6f, 15.0f));
		Target second = AddTarget("target_2", new Vector3(4.0f, 1.6f, 15.0f));
		Target third = AddTarget("target_3", new Vector3(-4.0f, 1.6f, 15.0f));
		// level_2's targets react to a hit: target_1 breaks and shows its own camera view, target_2
		// falls off its post, target_3 rebounds the arrow and waves its flag.
		if(levelName == "level_2")
		{
			first.destroyTarget = true;
			first.cameraTransformOnHit = Make("SecondView");
			first.cameraTransformOnHit.transform.position = new Vector3(2.0f, 3.0f, 10.0f);
			first.cameraTransformOnHit.transform.LookAt(first.transform.position);
			second.detachFromParent = true;
			third.arrowOnHit = Target.ArrowOnHit.rebounce;
			third.animObjectOnHit = Make("Flag", third.gameObject);
			Animation flag = third.animObjectOnHit.AddComponent<Animation>();
			flag.playAutomatically = false;
			AddClips(flag, 1.0f, "wave");
			// Ground close below target_3, so the rebounded arrow lands while its close-up is on.
			Box("TerrainMound", null, new Vector3(-4.0f, 0.5f, 13.5f), new Vector3(6.0f, 1.0f, 3.0f));
		}
		// The last level's end camera (BM3_CameraStates.OnHappyCameraEnter looks it up by name).
		if(levelName == "level_10")
			Make("FinalCameraTransform").transform.position = new Vector3(0.0f, 3.0f, -4.0f);
	}

	/// <summary>
	/// A target facing the player: red centre in front of the white ring, the backplane behind.
	/// </summary>
	public static Target AddTarget(string name, Vector3 position)
	{
		GameObject go = Make(name);
		GameObject body = Make("body", go);
		Box("center_red_target", body, new Vector3(0.0f, 0.0f, -0.1f), new Vector3(0.3f, 0.3f, 0.05f));
		Box("white_part", body, new Vector3(0.0f, 0.0f, -0.05f), new Vector3(0.9f, 0.9f, 0.05f));
		Box("backplane", body, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.6f, 1.6f, 0.05f));
		go.transform.position = position;
		Target target = go.AddComponent<Target>();
		target.arrowOnHit = Target.ArrowOnHit.plant;
		return target;
	}
}
