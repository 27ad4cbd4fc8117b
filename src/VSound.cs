using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// Each sound source lives on its own GameObject carrying a VSound whose ID links it back to its
/// entry in the static clips list.
/// </summary>
public class VSound : MonoBehaviour
{
	private const string RESOURCES_SOUND_PATH = "sound";
	private const string TAP_CLIP_NAME = "click";

	public class VAudioSource
	{
		public int id;
		public string clipName;
		public AudioClip clip;
		public AudioSource source;
		public bool destroy;

		public VAudioSource(string clipName, AudioClip clip, AudioSource source, bool destroy, int id)
		{
			this.clipName = clipName;
			this.clip = clip;
			this.source = source;
			this.destroy = destroy;
			this.id = id;
		}
	}

	private static List<VAudioSource> clips = new List<VAudioSource>();
	public int ID;

	//Проигрывание клика
	public static void Click()
	{
		Play(TAP_CLIP_NAME, false, true, false);
	}

	//Добавления нового источника звука
	private static VAudioSource AddSound(string clipName, bool destroy)
	{
		AudioClip clip = Resources.Load<AudioClip>(RESOURCES_SOUND_PATH + "/" + clipName);
		GameObject _object = new GameObject();
		AudioSource source = _object.AddComponent<AudioSource>();
		VSound comp = _object.AddComponent<VSound>();
		source.clip = clip;
		source.playOnAwake = false;
		// Throws if the clip is missing under Resources/sound, since clip is then null.
		_object.name = clip.name;

		//Получаем свободный ID
		for (int i = 1; i <= clips.Count; i++)
		{
			if (clips.Any(x => x.id == i))
				continue;

			comp.ID = i;
			break;
		}
		VAudioSource audioSource = new VAudioSource(clipName, clip, source, destroy, comp.ID);
		clips.Add(audioSource);

		return audioSource;
	}

	private void Start()
	{
		//Управление mute в соответствии с Preferences
		Preferences.soundEnabled.Subscribe(b =>
		{
			// Mute follows the sound setting; the lookup relies on this object's ID being unique
			// in clips.
			clips.FirstOrDefault(x => x.id == ID).source.mute = !b;
		}).AddTo(this);
	}

	/// <summary>
	/// Проиграть звук
	/// </summary>
	/// <param name="clipName">Имя файла в папке Resources/sound/</param>
	/// <param name="isLoop">Нужно ли повторять</param>
	/// <param name="isUnique">Должен пройгрывателься только один раз</param>
	/// <param name="destroy">Уничтожить источник после проигрывания</param>
	public static void Play(string clipName, bool isLoop = false, bool isUnique = true, bool destroy = true)
	{
		//Если этот файл уже есть в списке источников, то проигрывается оно
		//Если не уникальное, то ставится на проигрывание (не всегда срабатывает)
		VAudioSource fs = clips.FirstOrDefault(x => x.clipName == clipName && (!x.source.isPlaying || isUnique));
		if (fs != null)
		{
			fs.source.Play();
		}
		//Иначе добавляется новый источник и ставится на проигрывание
		else
		{
			VAudioSource audioSource = AddSound(clipName, destroy);
			// A reused source keeps its existing loop flag, and a new one only gains looping,
			// never loses it.
			audioSource.source.loop |= isLoop;
			audioSource.source.Play();
		}
	}

	//Проигрывается ли данный источник?
	public static bool IsPlaying(string clipName)
	{
		return clips.Any(x => x.clipName == clipName && x.source.isPlaying);
	}

	/// <summary>
	/// Остановка источника
	/// </summary>
	/// <param name="clipName">Имя файла в папке Resources/sound/</param>
	/// <param name="isAll">Ставить ли на паузу все источники с таким файлом, или только первый найденный</param>
	public static void Stop(string clipName, bool isAll = true)
	{
		if (isAll)
		{
			List<VAudioSource> _list = clips.FindAll(x => x.clipName == clipName);
			foreach (VAudioSource audioSource in _list)
			{
				audioSource.source.Stop();
			}
		}
		else
		{
			VAudioSource audioSource = clips.FirstOrDefault(x => x.clipName == clipName);
			if (audioSource != null)
				audioSource.source.Stop();
		}
	}

	/// <summary>
	/// Пауза источника
	/// </summary>
	/// <param name="clipName">Имя файла в папке Resources/sound/</param>
	/// <param name="isAll">Ставить ли на паузу все источники с таким файлом, или только первый найденный</param>
	public static void Pause(string clipName, bool isAll = true)
	{
		if (isAll)
		{
			List<VAudioSource> _list = clips.FindAll(x => x.clipName == clipName);
			foreach (VAudioSource audioSource in _list)
			{
				audioSource.source.Pause();
			}
		}
		else
		{
			VAudioSource audioSource = clips.FirstOrDefault(x => x.clipName == clipName);
			if (audioSource != null)
				audioSource.source.Pause();
		}
	}

	//Остановка всех источников, кроме клика
	public static void StopAllSounds()
	{
		foreach (VAudioSource clip in clips)
		{
			if (clip.clipName == TAP_CLIP_NAME)
				continue;

			if (clip != null)
				if (clip.source != null)
					clip.source.Stop();
		}
	}

	//Уничтожение всех источников помеченных как Destroy
	public static void DestroyAllSounds()
	{
		List<VAudioSource> list = clips.FindAll(x => x.destroy);

		for (int i = 0; i < list.Count; i++)
		{
			clips.Remove(list[i]);
			if (list[i] != null)
				if (list[i].source != null)
					Destroy(list[i].source.gameObject);
		}
	}
}
