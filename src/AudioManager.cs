/*
 * Holds the sound clips for every game, assigned in the Inspector, and plays them through one
 * shared effects source on a single instance that survives scene loads. Callers reach it through
 * Instance and call either the generic Play or a named wrapper that passes one fixed clip to Play.
 * A clip left unassigned is skipped. StopSFX silences whatever the source is playing. VibratePhone
 * adds device vibration when the vibration setting is on.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; null before that runs.
    /// </summary>
    public static AudioManager Instance;

    /// <summary>
    /// All clips share this one source, so StopSFX cuts off every clip still playing from it, not
    /// just the latest.
    /// </summary>
    [Header("Audio Source")]
    [SerializeField] AudioSource sfxSource;

    /// <summary>
    /// This header and the next one both sit above welcomeSound, so both titles show in the
    /// Inspector before it.
    /// </summary>
    [Header("Game Sounds")]

    //Commmon sounds

    [Header("Common Sounds")]
    public AudioClip welcomeSound;
    public AudioClip gameSelectionSound;

    //Green_FunTarget

    [Header("Green Funtarget Sounds")]
    public AudioClip fung_buttonClick;
    public AudioClip fung_chipSelection;
    public AudioClip fung_takeSound;
    public AudioClip fung_chipPlacing;
    public AudioClip fung_chipRemoving;
    public AudioClip fung_wheelRotation;
    public AudioClip fung_gameLose;
    public AudioClip fung_gameWin;


    //TitliSorat

    [Header("TitliSorat Sounds")]
    public AudioClip titliSoratWheelEnd;
    public AudioClip TitliSoratTakeSound;
    public AudioClip heartBeat;
    public AudioClip ticSound;

    //Yellow_FunTarget

    [Header("Yellow Funtarget Sounds")]
    public AudioClip yellowfun_wheelRotation;
    public AudioClip yellowfun_wheelEnd;
    public AudioClip yellowfun_winsoundn;
    public AudioClip yellowfun_loseSound;
    public AudioClip yellowfun_exitSound;

    //Funroulette_European_Single

    [Header("Funroulette European Sounds")]
    public AudioClip funrltEu_wheelRotation;
    public AudioClip funrltEu_wheelEnd;
    public AudioClip tableZoomSound;
    public AudioClip funrltWinSound;
    public AudioClip funrltLoseSound;

    //Spin2WinPro

    [Header("Spin2WinPro Sounds")]
    public AudioClip s2wProWheelSound;
    public AudioClip s2wProWheelEndSound;
    public AudioClip s2wProWinSound;
    public AudioClip s2wProChipSelection;
    public AudioClip s2wProChipPlace;
    public AudioClip s2wProChipRemove;
    public AudioClip s2wProButtonClick;

    //TripleFun

    [Header("TripleFun Sounds")]
    public AudioClip tplFunWheelSound;
    public AudioClip tplFunWheelEndSound;
    public AudioClip tplFunChipSelection;

    //BrownSpin

    [Header("BrownRlt Spin Sounds")]
    public AudioClip roulette_commonWheelRotationSound;
    public AudioClip brownRltWheelSound;
    public AudioClip brownRltWheelEndSound;

    //Roulette

    public AudioClip placeYourBetSound;
    public AudioClip nomoreBetSound;
    public AudioClip lastChanceSound;
    public AudioClip greenSound;
    public AudioClip redSound;
    public AudioClip blackSound;
    public AudioClip rltyouwinSound;


    /// <summary>
    /// Indexed directly by the position value given to Play_RouletteWinNumberPos, so it needs an
    /// entry for every value callers pass.
    /// </summary>
    public AudioClip[] RoulettePosSounds;

    //AndarBahar

    [Header("Andar Bahar Sounds")]
    public AudioClip houseCardSound;
    public AudioClip andarSound;
    public AudioClip baharSound;


    //Double Chance

    [Header("Double Chance Sounds")]
    public AudioClip wheelSound;
    public AudioClip wheelEndSound;
    public AudioClip winSound;

    /// <summary>
    /// The first instance claims Instance and is kept across scene loads; any later copy, such as
    /// one in a reloaded scene, destroys its whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// Vibrates only when gameData.VibrationOn is set; otherwise does nothing.
    /// </summary>
    public void VibratePhone()
    {
        if (gameData.VibrationOn)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Central playback path for every wrapper below. An unassigned clip returns quietly.
    /// PlayOneShot lets several clips overlap on the same source instead of replacing each other.
    /// </summary>
    public void Play(AudioClip clip)
    {
        if (clip == null) return;

        sfxSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Stops everything playing on the shared source, including overlapping one-shots;
    /// AppStateManager calls this before reloading the Lobby on resume.
    /// </summary>
    public void StopSFX()
    {
        sfxSource.Stop();
    }

    public void Play_GameSelectionSound()
    {
        Play(gameSelectionSound);
    }

    public void Play_WelcomeSound()
    {
        Play(welcomeSound);
    }

    public void FunGreen_PlayButtonClick()
    {
        Play(fung_buttonClick);
    }

    public void FunGreen_PlayChipSelection()
    {
        Play(fung_chipSelection);
    }

    public void FunGreen_PlayChipPlace()
    {
        Play(fung_chipPlacing);
    }

    public void FunGreen_PlayChipRemove()
    {
        Play(fung_chipRemoving);
    }

    public void FunGreen_PlayTake()
    {
        Play(fung_takeSound);
    }

    public void FunGreen_PlayWheelRotation()
    {
        Play(fung_wheelRotation);
    }

    public void FunGreen_PlayLoseSound()
    {
        Play(fung_gameLose);
    }

    public void FunGreen_PlayWonSound()
    {
        Play(fung_gameWin);
    }

    public void PlayHeartBeatSound()
    {
        Play(heartBeat);
    }

    public void TitliSorat_PlayWheelEnd()
    {
        Play(titliSoratWheelEnd);
    }

    public void TitliSorat_PlayTakeSound()
    {
        Play(TitliSoratTakeSound);
    }

    public void PlayTicSound()
    {
        Play(ticSound);
    }


    public void Yellowfun_PlayWheelRotationSound()
    {
        Play(yellowfun_wheelRotation);
    }

    public void Yellowfun_PlayWheelRotationEndSound()
    {
        Play(yellowfun_wheelEnd);
    }

    public void Yellowfun_PlayWinSound()
    {
        Play(yellowfun_winsoundn);
    }

    public void Yellowfun_PlayLoseSound()
    {
        Play(yellowfun_loseSound);
    }

    public void Yellowfun_PlayExitSound()
    {
        Play(yellowfun_exitSound);
    }


    public void FunrouletteEu_PlayWheelSound()
    {
        Play(funrltEu_wheelRotation);
    }

    public void FunrouletteEu_PlayWheelEndSound()
    {
        Play(funrltEu_wheelEnd);
    }

    public void FunrouletteEu_PlayTableZoomSound()
    {
        Play(tableZoomSound);
    }

    public void Funroulette_PlayWinSound()
    {
        Play(funrltWinSound);
    }

    public void Funroulette_PlayLoseSound()
    {
        Play(funrltLoseSound);
    }


    public void S2WPro_PlayWheelRotation()
    {
        Play(s2wProWheelSound);
    }

    public void S2WPro_PlayWheelEndSound()
    {
        Play(s2wProWheelEndSound);
    }

    public void S2WPro_PlayWinSound()
    {
        Play(s2wProWinSound);
    }

    public void S2WPro_PlayButtonClickSound()
    {
        Play(s2wProButtonClick);
    }

    public void S2WPro_PlayChipSelectionSound()
    {
        Play(s2wProChipSelection);
    }

    public void S2WPro_PlayChipPlacingSound()
    {
        Play(s2wProChipPlace);
    }

    public void S2WPro_PlayChipRemovalSound()
    {
        Play(s2wProChipRemove);
    }


    public void TplFun_PlayWheelSound()
    {
        Play(tplFunWheelSound);
    }

    public void TplFun_PlayWheelEndSound()
    {
        Play(tplFunWheelEndSound);
    }

    public void TplFun_PlayChipSelectionSound()
    {
        Play(tplFunChipSelection);
    }


    /// <summary>
    /// Plays the clip declared under the BrownRlt Spin header; BlueRouletteWheel uses this one, not
    /// brownRltWheelSound, when a spin starts.
    /// </summary>
    public void Roulette_PlayCommonWheelSound()
    {
        Play(roulette_commonWheelRotationSound);
    }

    public void BrownSpinRlt_PlayWheelSound()
    {
        Play(brownRltWheelSound);
    }

    /// <summary>
    /// BlueRouletteWheel plays this at the end of each spin that completes.
    /// </summary>
    public void BrownSpinRlt_PlayWheelEndSound()
    {
        Play(brownRltWheelEndSound);
    }

    public void Play_RoulettePlaceYourBetSound()
    {
        Play(placeYourBetSound);
    }

    public void Play_RouletteYouWinSound()
    {
        Play(rltyouwinSound);
    }

    /// <summary>
    /// winPos must lie between 0 and RoulettePosSounds.Length - 1; any other value throws
    /// IndexOutOfRangeException, and an empty slot plays nothing.
    /// </summary>
    public void Play_RouletteWinNumberPos(int winPos)
    {
        Play(RoulettePosSounds[winPos]);
    }

    /// <summary>
    /// Colour codes: 1 plays greenSound, 2 plays blackSound and 3 plays redSound; any other value
    /// plays nothing. For example, clr 2 matches only the second test and plays blackSound.
    /// </summary>
    public void Play_RouletteColour(int clr)
    {
        if (clr == 1)
        {
            Play(greenSound);
        }
        if (clr == 2)
        {
            Play(blackSound);
        }
        if (clr == 3)
        {
            Play(redSound);
        }
    }

    public void Play_RouletteNoMoreBetSound()
    {
        Play(nomoreBetSound);
    }

    public void Play_RouletteLastChanceSound()
    {
        Play(lastChanceSound);
    }

    public void Play_ABHouseCardSound()
    {
        Play(houseCardSound);
    }

    public void Play_ABAndarSound()
    {
        Play(andarSound);
    }

    public void Play_ABBaharSound()
    {
        Play(baharSound);
    }


    /// <summary>
    /// The Double Chance wrappers use the generically named wheelSound, wheelEndSound and winSound
    /// fields declared under the Double Chance header.
    /// </summary>
    public void Play_DCWheelSound()
    {
        Play(wheelSound);
    }

    public void Play_DCWheelEndSound()
    {
        Play(wheelEndSound);
    }

    public void Play_DCWinSound()
    {
        Play(winSound);
    }

}
