/*
 * Binds the options toggles to player data. The three properties read and write PlayerData, and
 * OnEnable copies the stored values into the toggles each time the panel is shown. LaunchAutoplay
 * closes the main menu and starts the tutorial by raising a running TutorialEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRANO.EventsService;
using UnityEngine.SceneManagement;

public class OptionsPanel : MonoBehaviour
{
	[SerializeField]
	Toggle musicToggle;

	[SerializeField]
	Toggle sfxToggle;

	[SerializeField]
	Toggle timeAttackToggle;

	public bool IsMusicOn
	{
		get { return DataCenter.PlayerData.musicOn; }
		set
		{
            // Music and SFX go through setter methods, while the time attack option writes the
            // field directly.
            DataCenter.PlayerData.SetMusic(value);
		}
	}

	public bool IsSFXOn
	{
		get { return DataCenter.PlayerData.sfxOn; }
		set
		{
            DataCenter.PlayerData.SetSfx(value);
		}
	}

	public bool ResetOnTimeAttack
	{
		get { return DataCenter.PlayerData.resetOnTimeAttack; }
		set
		{
            DataCenter.PlayerData.resetOnTimeAttack = value;
		}
	}


	public void LaunchAutoplay()
	{
		Menu<MainMenu>.Close();
        EventDispatcher.Raise(new TutorialEvent(true));
	}
	void OnEnable()
	{
		musicToggle.isOn = IsMusicOn;
		sfxToggle.isOn = IsSFXOn;
		timeAttackToggle.isOn = ResetOnTimeAttack;
	}
}
