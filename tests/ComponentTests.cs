// Tests of the game's components and helpers, each on just the objects it needs (the switch,
// log and sound tests on the start's scene).
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
	/// <summary>
	/// Each object gets a RectTransform up front, since Graphic requires one and the UI components
	/// added here expect it.
	/// </summary>
	static T Add<T>(string name = "obj") where T : Component => new GameObject(name, typeof(RectTransform)).AddComponent<T>();

	/// <summary>
	/// Builds a 10×10 sprite at 100 pixels per unit whose columns 0 to 4 are set white; the other
	/// five columns keep the new texture's initial colour, which the shape test needs to be
	/// see-through. The border only matters when the image is sliced.
	/// </summary>
	static Sprite LeftHalfOpaque(Vector4 border = default)
	{
		var texture = new Texture2D(10, 10);
		for (int x = 0; x < 5; x++)
			for (int y = 0; y < 10; y++) texture.SetPixel(x, y, Color.white);
		return Sprite.Create(texture, new Rect(0, 0, 10, 10), new Vector2(.5f, .5f), 100, 0, SpriteMeshType.Tight, border);
	}

	[Fact]
	public void SwitchesToggleAndKeepPreferencesAndSoundMutesSources()
	{
		// Sound starts on so that the first click turns it off.
		Preferences.soundEnabled.Value = true;
		Start();
		Do("click soundBtn");
		Assert.False(Preferences.soundEnabled.Value);
		Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
		Assert.True(GameObject.Find("music2").GetComponent<AudioSource>().mute);
		Assert.Equal("soundOff", Obj("soundBtn").GetComponent<Image>().sprite.name);
		Do("click soundBtn");
		Assert.False(GameObject.Find("music2").GetComponent<AudioSource>().mute);
		// Camera and light exclude each other.
		Preferences.lightEnabled.Value = true;
		Preferences.cameraEnabled.Value = true;
		Assert.False(Preferences.lightEnabled.Value);
		// Both flags are stored as ints, read back here as camera 1 and light 0.
		Assert.Equal(new[] { 1, 0 }, new[] { PlayerPrefs.GetInt("CameraEnabled"), PlayerPrefs.GetInt("LightEnabled") });
		Preferences.lightEnabled.Value = true;
		Assert.False(Preferences.cameraEnabled.Value);
	}

	[Fact]
	public void LogWindowColoursLogsKeepsTheNewestAndShowsResizesAndClears()
	{
		Start();
		var log = Object.FindObjectOfType<VLog>();
		Debug.LogError("boom");
		Assert.EndsWith("<color=#FF3333>boom</color>", log.text.text);
		// Each line is 40 x's plus its index, so 200 lines run past 8000 characters; the text has
		// to stay within 5000 and still end with the newest line, so the oldest lines are the ones
		// dropped.
		for (int i = 0; i < 200; i++) Debug.Log(new string('x', 40) + i);
		Assert.EndsWith("x199", log.text.text);
		Assert.True(log.text.text.Length <= 5000);
		log.slider.value = 1;
		Assert.Equal(45, log.text.fontSize);
		Do("click logBtn");
		Assert.Equal(1, log.canvasGroup.alpha);
		Do("click cleanBtn");
		Assert.Equal("", log.text.text);
	}

	[Fact]
	public void SoundManagerPlaysPausesStopsAndDestroysFlaggedSources()
	{
		Start();
		game.sndButton("coin");
		Assert.True(VSound.IsPlaying("coin"));
		VSound.Pause("coin");
		Assert.False(VSound.IsPlaying("coin"));
		VSound.Play("merger", true);
		// A second of play passes so the looped sound is checked after time has run, not just at
		// its start.
		Run(1);
		Assert.True(VSound.IsPlaying("merger"));
		VSound.Stop("merger");
		Assert.False(VSound.IsPlaying("merger"));
		VSound.StopAllSounds();
		Assert.False(VSound.IsPlaying("music2"));
		VSound.DestroyAllSounds();
		// The step lets the destruction take effect; coin must then be gone while music2 stays.
		Run(Step);
		Assert.Null(GameObject.Find("coin"));
		Assert.NotNull(GameObject.Find("music2"));
	}

	[Fact]
	public void OldSoundManagerPlaysByNameAndClipAndDestroysItsOwnSources()
	{
		VSoundOld.Play("click");
		Assert.True(VSoundOld.IsPlaying("click"));
		VSoundOld.Pause("click");
		Assert.False(VSoundOld.IsPlaying("click"));
		VSoundOld.PlayLoop("music1");
		Run(5);
		Assert.True(VSoundOld.IsPlaying("music1"));
		VSoundOld.Stop("music1");
		VSoundOld.Play(Resources.Load<AudioClip>("sound/coin"));
		Assert.True(VSoundOld.IsPlaying("coin"));
		// Muting the old manager also turns the shared sound preference off, and the volume is
		// saved under soundvolume.
		VSoundOld.mute = true;
		Assert.True(GameObject.Find("coin").GetComponent<AudioSource>().mute);
		Assert.False(Preferences.soundEnabled.Value);
		VSoundOld.mute = false;
		VSoundOld.volume = .5f;
		Assert.Equal(.5f, GameObject.Find("coin").GetComponent<AudioSource>().volume);
		Assert.Equal(.5f, PlayerPrefs.GetFloat("soundvolume"));
		VSoundOld.StopAllSounds();
		Assert.False(VSoundOld.IsPlaying("coin"));
		VSoundOld.DestroyAllSounds();
		// After the step, coin, which was started from a clip, is gone, while click survives.
		Run(Step);
		Assert.Null(GameObject.Find("coin"));
		Assert.NotNull(GameObject.Find("click"));
	}

	[Fact]
	public void PoolCreatesReusesRemovesAndClearsIdleItems()
	{
		var holder = new GameObject("holder");
		// The holder is inactive, so the prefab stays inactive in the hierarchy and its VItem
		// never wakes as a scene object.
		holder.SetActive(false);
		var prefab = new GameObject("prefab", typeof(RectTransform));
		prefab.transform.SetParent(holder.transform);
		prefab.AddComponent<VItem>();
		var poolObj = new GameObject("Pool");
		// The pool object is woken only by SetActive(true), after its setup list is filled and
		// timeAutoClearPool is set.
		poolObj.SetActive(false);
		var vpool = poolObj.AddComponent<VPool>();
		vpool.timeAutoClearPool = 5;
		var parent = new GameObject("parent").transform;
		vpool.poolSetupList.Add(new VPool.Pool { name = "p", prefab = prefab, parent = parent, items = new List<VItem>() });
		poolObj.SetActive(true);
		var items = VPool.poolList[0].items;

		var a = VPool.GetItem("p");
		Assert.Equal(new object[] { "p", parent, true }, new object[] { a.nameItem, a.transform.parent, a.gameObject.activeSelf });
		a.gameObject.SetActive(false);
		// An idle (inactive) item is handed out again instead of a new one being made; b then has
		// to be created, which gives two items.
		Assert.Same(a, VPool.GetItem("p"));
		var b = VPool.GetItem("p");
		Assert.Equal(2, items.Count);
		// With false, b leaves the pool's list but its object survives; the default call destroys
		// a once a step has run.
		VPool.RemoveItem(b, false);
		Run(Step);
		Assert.True(b && !items.Contains(b));
		VPool.RemoveItem(a);
		Run(Step);
		Assert.False(a);

		var c = VPool.GetItem("p");
		c.DestroyItem();
		Run(Step);
		Assert.False(c.gameObject);
		var d = VPool.GetItem("p");
		d.gameObject.SetActive(false);
		// d sits idle for 10.1 s, over twice the 5 s of timeAutoClearPool, by which time the pool
		// has dropped and destroyed it.
		Run(10.1f);
		Assert.Empty(items);
		Assert.False(d);
	}

	[Fact]
	public void AnimatorPlaysFramesForItsLoopsThenFadesAndHides()
	{
		var image = Add<Image>("anim");
		image.gameObject.SetActive(false);
		var animator = image.gameObject.AddComponent<VAnimator>();
		// Two loops of two frames at exactly 0.1 s each, so one loop takes 0.2 s.
		animator.loopCount = 2;
		var frames = new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) };
		foreach (var f in frames) animator.frameList.Add(new VAnimator.Frame { sprite = f, timeMin = .1f, timeMax = .1f });
		// The frames are added while the object is inactive, so the first frame shows on
		// activation. Trace: the second frame shows at 0.11 s, one loop is counted at 0.31 s, the
		// image is still shown at 0.51 s, and by 0.81 s it has faded to alpha 0 and hidden itself.
		image.gameObject.SetActive(true);
		Assert.Same(frames[0], image.sprite);
		Run(.11f);
		Assert.Same(frames[1], image.sprite);
		Run(.2f);
		Assert.Equal(1, animator.currentLoopCount);
		Run(.2f);
		Assert.True(image.gameObject.activeSelf);
		Run(.3f);
		Assert.False(image.gameObject.activeSelf);
		Assert.Equal(0, image.color.a, 2);
	}

	[Fact]
	public void CustomShapeButtonTakesThePointerOnlyOnOpaquePixels()
	{
		// This camera is Camera.main, which EventSystem.Pointer hands to the raycast filter.
		new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = 9.6f;
		var shape = Add<CustomShapeButton>("shape");
		var rect = (RectTransform)shape.transform;
		rect.sizeDelta = new Vector2(100, 100);
		rect.localScale = Vector3.one * .01f;
		var image = shape.GetComponent<Image>();
		int clicks = 0;
		shape.gameObject.AddComponent<Button>().onClick.AddListener(() => clicks++);
		Run(Step);
		foreach (var type in new[] { Image.Type.Simple, Image.Type.Sliced })
		{
			image.type = type;
			image.sprite = LeftHalfOpaque(type == Image.Type.Sliced ? new Vector4(2, 2, 2, 2) : default);
			// The assertions require x 500 to land on the opaque left half and x 580 on the clear
			// right half, for both simple and sliced images.
			Assert.True(EventSystem.Pointer(shape.gameObject, PointerAction.Click, new Vector2(500, 960)));
			Assert.False(EventSystem.Pointer(shape.gameObject, PointerAction.Click, new Vector2(580, 960)));
		}
		// A refused point returns before any event is sent, so only the first click of each pair
		// reaches onClick, which gives 2.
		Assert.Equal(2, clicks);
	}

	[Fact]
	public void TrashImageShowsOnlyWhileTheButtonIsHeld()
	{
		var button = Add<Button>("trash");
		var image = Add<Image>("imageTrash").gameObject;
		// The image is a child of the button; it starts hidden and shows only between pointer down
		// and pointer up.
		image.transform.SetParent(button.transform);
		button.gameObject.AddComponent<trashScript>();
		Run(Step);
		Assert.False(image.activeSelf);
		EventSystem.Pointer(button.gameObject, PointerAction.Down, Vector2.zero);
		Assert.True(image.activeSelf);
		EventSystem.Pointer(button.gameObject, PointerAction.Up, Vector2.zero);
		Assert.False(image.activeSelf);
	}

	[Fact]
	public void AndroidExtrasToastsAndAnswersDialogButtons()
	{
		var extras = Add<AndroidExtras>();
		Run(Step);
		extras.showToast("hi");
		Assert.Contains("Toast: hi", logs);
		extras.showAlertDialog("Sure?", "OK");
		Assert.Contains("Dialog: Sure? [OK]", logs);
		// With a one-button dialog, pressing the negative answer reports false; pressing the
		// positive one reports true and logs it.
		Assert.False(UnityAndroidExtras.PressAlertButton(false));
		Assert.True(UnityAndroidExtras.PressAlertButton(true));
		Assert.Contains("positive clicked", logs);
		extras.showAlertDialog("Sure?", "OK", "No");
		// The third argument adds a negative button, so pressing it now gets through.
		UnityAndroidExtras.PressAlertButton(false);
		Assert.Contains("negative clicked", logs);
	}

	[Fact]
	public void AdsBannerDestroyRemovesItsObjectWhenItWakes()
	{
		var banner = Add<AdsBannerDestroy>().gameObject;
		Run(Step);
		Assert.False(banner);
	}

	[Fact]
	public void IxbeVelHelpers()
	{
		var parent = new GameObject("parent").transform;
		var hidden = new GameObject("hidden");
		hidden.transform.SetParent(parent);
		hidden.SetActive(false);
		var keep = new GameObject("keep");
		keep.transform.SetParent(parent);
		Assert.Same(hidden, IxbeVel.findChildObj(parent, "hidden"));
		// findChildObj also finds inactive children, and gives null for an unknown name.
		Assert.Null(IxbeVel.findChildObj(parent, "none"));

		// The default separator is |; pieces are trimmed, empty pieces are kept, and an empty
		// input gives no pieces.
		Assert.Equal(new[] { "a", "b c", "", "d" }, IxbeVel.parseString("a|  b c||d"));
		Assert.Equal(new[] { "1", "2" }, IxbeVel.parseString("1;2", ";"));
		Assert.Empty(IxbeVel.parseString(""));

		var list = new List<int> { 1, 2, 3, 4, 5 };
		IxbeVel.mixList(list);
		// The list is shuffled in place, so only the order may change and the sorted list must
		// match.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list.OrderBy(x => x));

		// Mode 0 rounds 75.5 s to whole seconds (76), mode 1 gives minutes and seconds (01:15),
		// mode 2 adds the hundredths (01:15:25) and mode 3 gives the plain seconds (75.25).
		Assert.Equal(new[] { "76", "01:15", "01:15:25", "75.25" }, new[] { 0, 1, 2, 3 }.Select(k => IxbeVel.timeString(k == 0 ? 75.5f : 75.25f, k)));

		// The position is checked in world space and the scale as local scale; without these
		// arguments the copy sits at the local origin.
		var copy = IxbeVel.spawnObj(keep, parent, new Vector3(1, 2), Vector3.one * 2, false);
		Assert.Equal(new Vector3(1, 2), copy.transform.position);
		Assert.Equal(Vector3.one * 2, copy.transform.localScale);
		Assert.Equal(Vector3.zero, IxbeVel.spawnObj(keep, parent).transform.localPosition);

		// parent now holds hidden, keep and two copies, and only one child remains once the call
		// and a step have run.
		IxbeVel.destroyAllChild(parent, keep);
		Run(Step);
		Assert.Equal(1, parent.childCount);
	}

	[Fact]
	public void PlayerPrefsSerializerSavesAndLoads()
	{
		PlayerPrefsSerializer.Save("list", new List<int> { 1, 2 });
		// Load with and without a type argument gives back an equal list, and a missing key gives
		// null either way.
		Assert.Equal(new List<int> { 1, 2 }, PlayerPrefsSerializer.Load("list"));
		Assert.Equal(new List<int> { 1, 2 }, PlayerPrefsSerializer.Load<List<int>>("list"));
		Assert.Null(PlayerPrefsSerializer.Load("none"));
		Assert.Null(PlayerPrefsSerializer.Load<List<int>>("none"));
	}

	[Fact]
	public void SharedPreferencesAskTheAndroidLibrary()
	{
		var preferences = Add<VSharedPreferences>();
		preferences.init();
		Assert.Null(preferences.getPreferences("key"));
		// The lookup answers null here, and the Java call it made shows up in the captured log.
		Assert.Contains("Android: com.nv.mylibrary.Clazz.getVar(com.unity3d.player.UnityPlayer.currentActivity, key)", logs);
	}

	[Fact]
	public void ShareSendsTextAndAudioIntents()
	{
		var share = Add<Share>();
		share.OnShareSimpleText("hello");
		share.OnShareTextWithAudio("listen", "/sound.mp3");
		Run(Step);
		Assert.Contains("Android: android.content.Intent.putExtra(android.content.Intent.EXTRA_TEXT, hello)", logs);
		Assert.Contains("Android: android.content.Intent.setType(text/plain)", logs);
		Assert.Contains("Android: android.content.Intent.setType(audio/*)", logs);
		Assert.Contains("Android: new java.io.File(/sound.mp3)", logs);
		// Each share starts one activity, hence two.
		Assert.Equal(2, logs.Count(l => l == "Android: com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)"));
	}

	[Fact]
	public void TextValueFormatsAndIsFoundByName()
	{
		var value = Add<Text>("hidden").gameObject.AddComponent<VTextValue>();
		value.nameText = "v";
		value.value.Value = 2.6f;
		var text = value.GetComponent<Text>();
		foreach (var (format, shown) in new[] { (VTextValue.FormatValue.i, "3"), (VTextValue.FormatValue.f, "2.60"), (VTextValue.FormatValue.s, "2.6") })
		{
			// The component is switched off and on so the new format is applied; 2.6 shows as 3
			// when rounded, as 2.60 with fixed decimals and as 2.6 otherwise.
			value.enabled = false;
			value.format = format;
			value.enabled = true;
			Assert.Equal(shown, text.text);
		}
		value.gameObject.SetActive(false);
		// FindText finds the component by nameText even while its object is inactive, and an
		// unknown name gives null.
		Assert.Same(value, VTextValue.FindText("v"));
		Assert.Null(VTextValue.FindText("x"));
	}
}
