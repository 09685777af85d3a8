/*
 * Plays a fighter's sound effects. At Start it loads clips for the fighter's ability ids from
 * Resources. It uses the Stereo folder when a Striker component is present; otherwise it uses the
 * Mono folder and reads the ids from NetPlayers. Many small parameterless methods each put one
 * clip on a chosen AudioSource with a random pitch of 0.85–1.15 and a volume of 0.75–1. One-shot
 * sounds go to fixed sources or to the first idle source in a small pool, while looping status
 * sounds take one of two loop sources and keep a handle so a matching stop method can fade that
 * same source out. ChargeVar relies on fields set in Start, so it must run after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Bravavia.Arena  {
	
public class StrikerFXSound : MonoBehaviour
{
	#region "Propiedades"
	/// <summary>
	/// The AudioSource on this GameObject, fetched in Start. Most skill and death clips play here,
	/// so each new clip cuts off the one before it.
	/// </summary>
	AudioSource strikerAudio;
	
	[SerializeField] AudioSource impactAudio;
	[SerializeField] AudioSource damageAudio;
	[SerializeField] AudioSource loopAudios;
	[SerializeField] AudioSource loopAudios2;
	[SerializeField] AudioSource attackAudio;
	[SerializeField] AudioSource voiceDamage;
	[SerializeField] AudioSource KnockRecive;

    [SerializeField] AudioClip attack1;
	[SerializeField] AudioClip attack2;
	
	AudioClip leapI;
	AudioClip LeapEnd;
	[SerializeField] AudioClip muerte;
	[SerializeField] AudioClip knock;
	[SerializeField] AudioClip knock0;
    
		//Striker
	[SerializeField] AudioClip[] inpac1;
	
	AudioClip rageLoop;
	AudioClip rageEnd;
	[SerializeField] AudioClip grappleRec;
	AudioClip[] chaintHits;

	AudioClip chaintHitStart;
	[SerializeField] AudioClip[] sparks;
	
	
	
	//Stun
	[SerializeField] AudioClip stunAudio;
	//Sounds ally
	[SerializeField]	AudioClip shieldDronefxSound;
	[SerializeField]	AudioClip heal;
	[SerializeField]	AudioClip cureGreatNovaProjectile;
	[SerializeField]	AudioClip damageGreatNovaProjectile;
	[SerializeField]	AudioClip receiveHealthPlus;
	[SerializeField]	AudioClip silencEf;
	[SerializeField]	AudioClip disconectFx;
	
	
	[SerializeField]	AudioClip regenerationRE;
	[SerializeField]	AudioClip haste;
	[SerializeField]	AudioClip slow;
	
	
	/// <summary>
	/// Pool searched by FindAudioSourceFree for one-shot ally and enemy effects; it has three slots
	/// unless the inspector changes its size.
	/// </summary>
	[SerializeField]	AudioSource[] audioSoursers = new AudioSource[3];
	
	/// <summary>
	/// Handles to the loop sources picked when each status loop started, so the matching stop
	/// method fades that same source.
	/// </summary>
	AudioSource silFX;
	AudioSource rGloop;
	AudioSource hst;
	AudioSource slw; 
	
	
	/// <summary>
	/// Clips for ability ids that have no dedicated fields, keyed by id. Start fills it and
	/// ChargeVar refreshes it.
	/// </summary>
	Dictionary<int, AudioClip> soundFX = new Dictionary<int, AudioClip>();
	private const float lowPitchRange = .85f;				//The lowest a sound effect will be randomly pitched.
	private const float highPitchRange = 1.15f;				//The highest a sound effect will be randomly pitched.
	
	private const float lowVolumenhRange = 0.75f;			//The lowest random volume of a sound effect.
	private const float highVolumenRange = 1f;			//The highest random volume of a sound effect.

	/// <summary>
	/// Inclusive index bounds into inpac1, chosen by InpacTipe. Both start at 0, so until InpacTipe
	/// is set only inpac1[0] is picked.
	/// </summary>
	int minInpact;
	int maxInpact;
	int[] ability;
	
	string[] abilityPath = new string[]{};
	
	string steroOrMono;
	
	/// <summary>
	/// Seconds to wait before either Great Nova sound plays.
	/// </summary>
	[SerializeField]	float timeDelay = 0.45f;
	
	  	
	/// <summary>
	/// Seconds between the 0.15 volume steps of the fade-out coroutines.
	/// </summary>
	float dx = 0.15f;
	
	bool isPlayer;
	
	#endregion
	#region "Metodos"
	
	/// <summary>
	/// Write-only selector of the impact clip pair: 1 maps to indices 2–3, 2 maps to 0–1, and any
	/// other value maps to 4–5. For the default case inpac1 needs at least six entries.
	/// </summary>
	public int InpacTipe{
	
		set{
			if(value == 1)
			{
				minInpact = 2;
				maxInpact = 3;
			}
			else if(value == 2)
			{
				minInpact = 0;
				maxInpact = 1;
			}
			else{
				minInpact = 4;
				maxInpact = 5;
			}
			
		}
	}
    private void Start()
    {
		strikerAudio = GetComponent<AudioSource>();
		// A Striker component marks the local player. Without one, the ability list is read from
		// NetPlayers, which must then be present.
		isPlayer = GetComponent<Striker>() != null;
		ability = isPlayer? GetComponent<Striker>().ability : GetComponent<NetPlayers>().ability;
		
		// Players get clips from the Stereo folder and everyone else from the Mono folder;
		// ChargeVar reuses this choice.
		steroOrMono = isPlayer? "SoundTracks/FX/Striker/Stereo/" : "SoundTracks/FX/Striker/Mono/";
		
		// Id 4 loads the rage loop and end clips. Because the id-5 test is a separate if, id 4
		// also falls through to the else and gets a generic entry. Ids 5 and 7 load only their
		// dedicated clips. Add throws if an id appears twice in the list.
		foreach(var i in ability)
		{
			if(i == 4)
			{
				rageLoop =  Resources.Load<AudioClip>(steroOrMono + "Rage Loop 23-06");
				rageEnd = Resources.Load<AudioClip>(steroOrMono + "Rage final loop 23-06");
			}
			if(i == 5)
			{
				leapI = Resources.Load<AudioClip>(steroOrMono+ "Leap jump 13-06");
				LeapEnd = Resources.Load<AudioClip>(steroOrMono + "Leap recibe 19-07");
			}
			else if (i == 7){
			
				chaintHits = new AudioClip[5];
				
				chaintHits[0] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 01 20-07");
				chaintHits[1] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 02 20-07");
				chaintHits[2] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 03 20-07");
				chaintHits[3] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 04 20-07");
				chaintHits[4] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 05 20-07");
				
				chaintHitStart = Resources.Load<AudioClip>(steroOrMono + "chain hit start-up 20-07");
			}
			else
			{
				soundFX.Add(i, Resources.Load<AudioClip>(steroOrMono + NameSoundSkill(i)));
			}
		}
    }
	
	/// <summary>
	/// Reloads clips for the current ability list using the folder chosen in Start. The indexer
	/// replaces existing entries instead of throwing, and entries for ids that are no longer owned
	/// stay in the dictionary.
	/// </summary>
	public void ChargeVar(){
		 ability = isPlayer? GetComponent<Striker>().ability : GetComponent<NetPlayers>().ability;
		
		foreach(var i in ability)
		{
			if(i == 4)
			{
				rageLoop =  Resources.Load<AudioClip>(steroOrMono + "Rage Loop 23-06");
				rageEnd = Resources.Load<AudioClip>(steroOrMono + "Rage final loop 23-06");
			}
			if(i == 5)
			{
				leapI = Resources.Load<AudioClip>(steroOrMono+ "Leap jump 13-06");
				LeapEnd = Resources.Load<AudioClip>(steroOrMono + "Leap recibe 19-07");
			}
			else if (i == 7){
			
				chaintHits = new AudioClip[5];
				
				chaintHits[0] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 01 20-07");
				chaintHits[1] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 02 20-07");
				chaintHits[2] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 03 20-07");
				chaintHits[3] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 04 20-07");
				chaintHits[4] = Resources.Load<AudioClip>(steroOrMono + "chain hit swish 05 20-07");
				
				chaintHitStart = Resources.Load<AudioClip>(steroOrMono + "chain hit start-up 20-07");
			}
			else
			{
				soundFX[i] = Resources.Load<AudioClip>(steroOrMono + NameSoundSkill(i));
			}
		}
	}
	
	/// <summary>
	/// Maps an ability id to its clip name. Ids without a case yield an empty string; 5 and 7 never
	/// reach this method.
	/// </summary>
	string NameSoundSkill(int i)
	{
		switch(i)
		{
			case 1: return "Heavy Strike19-07";
			case 2: return "Whirlwing Sword 13-06";
			case 3: return "Knock Sword 13-06";
			case 4: return "Rage 13-06";
			case 6: return "Smash 20-07";
			case 8: return "Desintegration blow Sword 13-06";
			case 9: return "Bash 20-07";
			case 10: return "Graple shoot 13-06";
			case 11: return "Last hit Golpe19-07";
		}
		return string.Empty;
	}
	
	
	
	#region "Enemy y player"
	void Attack1()
	{
		attackAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		attackAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		attackAudio.clip =  attack1;
		attackAudio.Play();
	}
	
	
	void Attack2()
	{
		attackAudio.pitch = Random.Range(lowPitchRange,highPitchRange);	
		attackAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		attackAudio.clip =  attack2;
		attackAudio.Play();
	}
	
	
	void AudioFXSkill1()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		// The indexer throws KeyNotFoundException when id 1 was not in the ability list; the same
		// holds for every other soundFX lookup below.
		strikerAudio.clip =  soundFX[1];
		strikerAudio.Play();
	}
	
	void AudioFXSkill2()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[2];
		strikerAudio.Play();
	}
	
	void AudioFXSkill3()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange); 
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[3];
		strikerAudio.Play();
	}
	
	/// <summary>
	/// Plays the rage start clip on the own source and at the same time starts the rage loop on
	/// loopAudios. The loop keeps running until RG swaps in the end clip.
	/// </summary>
	void ConfiPower4(float du)
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[4];
		strikerAudio.Play();
		
		loopAudios.clip = rageLoop;
		loopAudios.pitch = Random.Range(lowPitchRange,highPitchRange);
		loopAudios.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		loopAudios.loop = true;
		loopAudios.Play();
	}
	
	void LeapIniAudio()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  leapI;
		strikerAudio.Play();
	}
	
	void LeapEndiAudio()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  LeapEnd;
		strikerAudio.Play();
	}
	
	void AudioFXSkill6()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[6];
		strikerAudio.Play();
	}
	
	void AudioFXSkill7()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		// The int overload of Random.Range excludes its upper bound, so any of the five swish
		// clips can play. chaintHits exists only when id 7 was owned.
		strikerAudio.clip =  chaintHits[Random.Range(0,chaintHits.Length)];
		strikerAudio.Play();
		
	}
	
	void AudioFXSkill8()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[8];
		strikerAudio.Play();
	}
	
	void AudioFXSkill9()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[9];
		strikerAudio.Play();
	}
	
	void AudioFXSkill10()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[10];
		strikerAudio.Play();
		// After 1.15 s the own source is stopped, which also cuts any clip another method started
		// on it in the meantime.
		StartCoroutine(EndGraple());
	}
	
	void AudioFXSkill11()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  soundFX[11];
		strikerAudio.Play();
	}	
	
	
	void KnockReciveSoundFX0()
	{
		KnockRecive.pitch = Random.Range(lowPitchRange,highPitchRange);
		KnockRecive.volume = Random.Range(lowVolumenhRange, highVolumenRange);
		KnockRecive.clip = knock0;
		KnockRecive.Play();
	}
	
	void KnockReciveSoundFX()
	{
		KnockRecive.pitch = Random.Range(lowPitchRange,highPitchRange);
		KnockRecive.volume = Random.Range(lowVolumenhRange, highVolumenRange);
		KnockRecive.clip = knock;
		KnockRecive.Play();
	}
	
	void MuerteSoundFX()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  muerte;
		strikerAudio.Play();
	}
	void GrappleRe()
	{
		strikerAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		strikerAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		strikerAudio.clip =  grappleRec;
		strikerAudio.Play();
	}
	IEnumerator EndGraple()
	{
		yield return new WaitForSeconds(1.15f);
		strikerAudio.Stop();
	}
	void InpactSoundFx()
	{
		impactAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		impactAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		// The bound is raised by one because the int overload excludes it; with InpacTipe 1 this
		// picks index 2 or 3.
		impactAudio.clip =  inpac1[Random.Range(minInpact,maxInpact + 1)];
		impactAudio.Play();
	}
	
	public void Damage()
	{
	}
	#endregion
	#region "Striker especific"
	
	//Chain Hit
	void StartChainHit()
	{
		// This clip does not loop, but it shares loopAudios with the rage sounds, so it replaces a
		// running rage loop.
		loopAudios.clip = chaintHitStart;
		loopAudios.pitch = Random.Range(lowPitchRange,highPitchRange);
		loopAudios.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		loopAudios.loop = false;
		loopAudios.Play();
	}
	
	void Spark()
	{
		damageAudio.pitch = Random.Range(lowPitchRange,highPitchRange);
		damageAudio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		damageAudio.clip = sparks[Random.Range(0,sparks.Length)];
		damageAudio.Play();
	}
	
	void StartRG()
	{
		loopAudios.clip = rageLoop;
		loopAudios.pitch = Random.Range(lowPitchRange,highPitchRange);
		loopAudios.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		loopAudios.loop = true;
		loopAudios.Play();
	}
	
	
	/// <summary>
	/// Turning looping off and swapping in the end clip ends the rage loop with a single tail.
	/// </summary>
	void RG()
	{
		loopAudios.loop = false;
		loopAudios.pitch = Random.Range(lowPitchRange,highPitchRange);
		loopAudios.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		loopAudios.clip = rageEnd;
		loopAudios.Play();
	}
	
	void StartST()
	{
		loopAudios2.clip = stunAudio;
		loopAudios2.pitch = Random.Range(lowPitchRange,highPitchRange);
		loopAudios2.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		loopAudios2.loop = true;
		loopAudios2.Play();
	}
	
	void ST()
	{
		StartCoroutine(StunFadeOut());
	}
	
	/// <summary>
	/// Fades the stun loop with the same 0.15-per-step rule as FadeOutVA, then stops it.
	/// </summary>
	IEnumerator StunFadeOut()
	{
		while(loopAudios2.volume > 0.15f)
		{
			loopAudios2.volume -= 0.15f;
			yield return new WaitForSeconds(dx);
		}
		loopAudios2.Stop();
	}
	#endregion
	
	#region "Efectos Aliados y enemigos"
	//sounds Allys
	void RestoreShieldFX()
	{
		voiceDamage.pitch = Random.Range(lowPitchRange,highPitchRange);
		voiceDamage.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		voiceDamage.clip = shieldDronefxSound;
		voiceDamage.Play();
	}
	
	public void Heal()
	{
		// When every pool source is busy this lands on voiceDamage and replaces whatever it was
		// playing.
		AudioSource auidio = FindAudioSourceFree();
		
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.clip = heal;
		auidio.Play();
	}
	
	void AllyGreatNova()
	{
		StartCoroutine(ALLyGN());
	}
	IEnumerator ALLyGN()
	{
		// The source is chosen after the delay, so the pool is checked when the sound actually
		// plays.
		yield return new WaitForSeconds(timeDelay);
		AudioSource auidio = FindAudioSourceFree();
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.clip = cureGreatNovaProjectile;
		auidio.Play();
	}
	
	void EnemyGreatNova()
	{
		StartCoroutine(EnemyGN());
	}
	IEnumerator EnemyGN()
	{
		yield return new WaitForSeconds(timeDelay);
		AudioSource auidio = FindAudioSourceFree();
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.clip = damageGreatNovaProjectile;
		auidio.Play();
	}
	
	public void StartHPlus()
	{
		AudioSource auidio = FindAudioSourceFree();
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.clip = receiveHealthPlus;
		auidio.Play();
	}
	
	void StartDC()
	{
		AudioSource auidio = FindAudioSourceFree();
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.clip = disconectFx;
		auidio.Play();
	}
	
	void StartSI()
	{
		// Only an object with a Striker component hears the silence loop and the mixer change;
		// others return at once, and SI applies the same test.
		if(GetComponent<Striker>() == null)
			return;
		
		AudioSource auidio = FindAudioLoopSourceFree();
		auidio.clip = silencEf;
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.loop = true;
		auidio.Play();
		
		// Kept so that SI fades this exact source.
		silFX = auidio;
		
		//Efectos
		AudioMixerManager.Instance.SnapshotToStunSnapshot(0.35f);
	}
	
	void SI()
	{
		if(GetComponent<Striker>() == null)
			return;
		
		AudioMixerManager.Instance.SnapshotToSnapshot(0.3f);
		StartCoroutine(FadeOutVA(silFX));
	}
	
	void StartRN()
	{
		AudioSource auidio = FindAudioLoopSourceFree();
		
		auidio.clip = regenerationRE;
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.loop = true;
		auidio.Play();
		
		rGloop = auidio;
	}
	
	void RN()
	{
		// If StartRN never ran, rGloop is null and the fade throws on its first volume read; HS
		// and SL behave the same way for their handles.
		StartCoroutine(FadeOutVA(rGloop));
	}
	
	void StartHS()
	{
		AudioSource auidio = FindAudioLoopSourceFree();
		auidio.clip = haste;
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.loop = true;
		auidio.Play();
		hst = auidio;
	}
	
	void HS()
	{
		StartCoroutine(FadeOutVA(hst));
	}
	
	void StartSL()
	{
		AudioSource auidio = FindAudioLoopSourceFree();
		auidio.clip = slow;
		auidio.pitch = Random.Range(lowPitchRange,highPitchRange);
		auidio.volume = Random.Range(lowVolumenhRange,highVolumenRange);
		auidio.loop = true;
		auidio.Play();
		slw = auidio;
	}
	
	void SL()
	{
		StartCoroutine(FadeOutVA(slw));
	}
	/// <summary>
	/// Returns the first pool source that is not playing. When all are busy it falls back to
	/// voiceDamage, whose current clip is then replaced.
	/// </summary>
	AudioSource FindAudioSourceFree()
	{
		foreach(var i in audioSoursers)
		{
			if(!i.isPlaying)
			{
				return i;
			}
		}
		return voiceDamage;
	}
	
	/// <summary>
	/// Prefers loopAudios. If that is playing, loopAudios2 is returned whether or not it is also
	/// busy, so a third concurrent loop replaces the second source's clip.
	/// </summary>
	AudioSource FindAudioLoopSourceFree()
	{
		return (loopAudios.isPlaying) ? loopAudios2 : loopAudios;
	}
	
	/// <summary>
	/// Lowers the volume by 0.15 every dx seconds until it is 0.15 or less, then stops the source.
	/// Starting from 1.0 it steps to 0.85, 0.7, 0.55, 0.4, 0.25 and 0.1: six waits of 0.15 s, about
	/// 0.9 s in all.
	/// </summary>
	IEnumerator FadeOutVA(AudioSource audioToFadeOut)
	{
		while(audioToFadeOut.volume > 0.15f)
		{
			audioToFadeOut.volume -= 0.15f;
			yield return new WaitForSeconds(dx);
		}
		audioToFadeOut.Stop();
	}
	
	
	#endregion
	
	#endregion
}
}//Fin del namespace
