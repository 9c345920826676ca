/*
 * Builds each gate's obstacle layout from pooled prefabs and removes the layout before it.
 * CreateObsticles clears the previous layout, asks GameDataManager for the difficulty that matches
 * the score, and picks a random gate id from the inspector array for that difficulty.
 * CreateObsticleById then runs the matching scenario and plays its sounds. Scenarios put spikes
 * and tokens on two precomputed rows of x positions, mirroring slot indices when direction is 1,
 * and start saws, spike balls and zubastiks with the given direction and speed. Each spawned
 * object goes into an on-screen list that ClearObsticles walks and empties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QUADETRA.QUADETRAObjectPooling;
using Random = UnityEngine.Random;

public class ObsticleManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the ObsticleManager that woke last.
	/// </summary>
	public static ObsticleManager instance;
	//sounds
	[SerializeField] private AudioSource DoubleJumpSound;
	[SerializeField] private AudioSource CreeperSound;
	[SerializeField] private AudioSource SawMillSound;
	[SerializeField] private AudioSource SpikeAppearSound;
	[SerializeField] private AudioSource WreckingballSound;

	/// <summary>
	/// Number of slot widths across half the screen. InitSpikePositionArray builds spikeSlots - 2
	/// spike positions from it, which is 9 with the default of 11. Values below 11 make the fixed
	/// index 8 used by CreateTripleSpikeScenarion go out of range.
	/// </summary>
	public int spikeSlots = 11;
	/// <summary>
	/// Upper limit for a CreateSpikes request. Larger amounts are clamped to it, and with the
	/// default of 4, id 4 asks for exactly the limit.
	/// </summary>
	public int maxSpikeAmount = 4;

	//levels
	public int[] veryEasyGateIds;
	/// <summary>
	/// Each gate id array belongs to one GateType. CreateObsticles picks one entry at random, and
	/// CreateObsticleById handles ids 1 to 25. An empty array, or any other id, spawns nothing for
	/// that gate.
	/// </summary>
	public int[] easyGateIds;
	public int[] mediumGateIds;
	public int[] hardGateIds;
	public int[] veryHardGateIds;

	public int[] rareMediumGateIds;
	public int[] rareHardGateIds;

	public int[] vcGateIds;
	public int[] vc2GateIds;
	/// <summary>
	/// Must carry a PauseScript, because Pause and SetPause fetch that component on every call.
	/// </summary>
	public GameObject pauseLayer;



	//obsticle prefabs
	public GameObject obsticleSpike;
	public GameObject obsticleSpikeBall;
	public GameObject obsticleSawMill;
	public GameObject obsticleZubastik;

	//collectible prefabs
	public GameObject collectibleDJ;
	public GameObject collectibleSkull;

	/// <summary>
	/// One third of the spike sprite's height, set in Start and passed to every RaiseSpikes call.
	/// </summary>
	private float spikeLevelHeight;

	/// <summary>
	/// These lists hold every pooled object spawned for the current gate so that ClearObsticles can
	/// retire them. Zubastiks stay listed until their GameObject becomes inactive.
	/// </summary>
	private List<GameObject> spikesOnScreen;
	private List<GameObject> sawMillsOnScreen;
	private List<GameObject> zubastiksOnScreen;

	private List<GameObject> spikeBallsOnScreen;

	private List<GameObject> collectiblesDJsOnScreen;
	private List<GameObject> collectiblesSkullsOnScreen;

	/// <summary>
	/// Slot positions along the obstacle row. spikePositionArray has spikeSlots - 2 entries and
	/// spikeDJPositionArray always has 10. Scenarios index them with fixed numbers and mirror an
	/// index as Count - index - 1, so both rows must keep at least these counts.
	/// </summary>
	private List<Vector3> spikePositionArray;
	private List<Vector3> spikeDJPositionArray;

	//windows sizes
	private Vector3 winSize;

	//pools
	Pool spikePool;
	Pool spikeBallPool;
	Pool sawMillPool;
	Pool zubastikPool;
	Pool djPool;
	Pool skullPool;

	//scaler
	private float scaler;

	//obsticle position
	private float obsticleYPosition;

	private GameDataManager gameDataManager;

	void Awake()
	{
		// Holds whichever instance ran Awake last.
		instance = this;
		gameDataManager = GameDataManager.Instance;
		// World point of the top-right screen corner. Later code uses winSize.x as the distance
		// from the centre to the side edge, laying slots out from -winSize.x to +winSize.x.
		winSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		// Aspect ratio times 16/9. A 1080x1920 portrait screen gives 0.5625 * 1.7778 = 1, and
		// wider screens give more.
		scaler = (float) Screen.width / Screen.height * (16f / 9f);

		// The prefab's width is scaled here, before spikePool is built from it, and before the
		// sprite bounds are read in Start.
		obsticleSpike.transform.localScale = new Vector3(1.2f * scaler, 1.2f, 1.2f);

		//pool initialization
		spikePool = new Pool(obsticleSpike, 4, this.transform);
		spikeBallPool = new Pool(obsticleSpikeBall, 2, this.transform);
		sawMillPool = new Pool(obsticleSawMill, this.transform);
		djPool = new Pool(collectibleDJ, 2, this.transform);
		skullPool = new Pool(collectibleSkull, 2, this.transform);
		zubastikPool = new Pool(obsticleZubastik, 2, this.transform);

		// The lists are created in Awake so they exist before Start or any caller of
		// CreateObsticles or ClearObsticles uses them.
		spikesOnScreen = new List<GameObject>();
		spikeBallsOnScreen = new List<GameObject>();
		sawMillsOnScreen = new List<GameObject>();
		collectiblesDJsOnScreen = new List<GameObject>();
		collectiblesSkullsOnScreen = new List<GameObject>();
		zubastiksOnScreen = new List<GameObject>();
	}


	// Use this for initialization
	void Start()
	{
		// Reads the prefab's SpriteRenderer bounds, so the prefab must have a SpriteRenderer.
		spikeLevelHeight = obsticleSpike.GetComponent<SpriteRenderer>().bounds.size.y / 3f;

		// The obstacle row height is the Grass RectTransform height minus winSize.y minus a fixed
		// 47. If no object has the Grass tag, FindGameObjectWithTag returns null and this line
		// throws.
		obsticleYPosition = GameObject.FindGameObjectWithTag("Grass")
									  .GetComponent<RectTransform>()
									  .rect.height - winSize.y - 47;

		// Must come after obsticleYPosition is set, because every slot position copies it as its
		// y.
		InitSpikePositionArray();

	}


	/// <summary>
	/// Entry point for spawning a gate. direction and speed are passed to the scenarios, and score
	/// picks the difficulty.
	/// </summary>
	public void CreateObsticles(int direction, float speed, int score)
	{
		// Clearing first also drops zubastiks that have deactivated, so the check below sees only
		// live ones.
		ClearObsticles();
		// While any zubastik is still active, no new gate spawns, even though the other obstacles
		// were just cleared.
		if (zubastiksOnScreen.Count > 0)
		{
			return;
		}

		GameDataManager.GateType gateType = gameDataManager.GetGateTypeForScore(score);
		// Stays -1 when the chosen array is empty or the type has no case. CreateObsticleById has
		// no case for -1, so nothing is created.
		int gateId = -1;
		switch (gateType)
		{
			case GameDataManager.GateType.VeryEasy:
				// Integer Random.Range excludes its upper bound, so any index from 0 to Length - 1
				// can be picked.
				if (veryEasyGateIds.Length > 0) gateId = veryEasyGateIds[Random.Range(0, veryEasyGateIds.Length)];
				break;
			case GameDataManager.GateType.Easy:
				if (easyGateIds.Length > 0) gateId = easyGateIds[Random.Range(0, easyGateIds.Length)];
				break;
			case GameDataManager.GateType.Medium:
				if (mediumGateIds.Length > 0) gateId = mediumGateIds[Random.Range(0, mediumGateIds.Length)];
				break;
			case GameDataManager.GateType.Hard:
				if (hardGateIds.Length > 0) gateId = hardGateIds[Random.Range(0, hardGateIds.Length)];
				break;
			case GameDataManager.GateType.VeryHard:
				if (veryHardGateIds.Length > 0) gateId = veryHardGateIds[Random.Range(0, veryHardGateIds.Length)];
				break;
			case GameDataManager.GateType.RareMedium:
				if (rareMediumGateIds.Length > 0) gateId = rareMediumGateIds[Random.Range(0, rareMediumGateIds.Length)];
				break;
			case GameDataManager.GateType.RareHard:
				if (rareHardGateIds.Length > 0) gateId = rareHardGateIds[Random.Range(0, rareHardGateIds.Length)];
				break;
			case GameDataManager.GateType.VC:
				if (vcGateIds.Length > 0) gateId = vcGateIds[Random.Range(0, vcGateIds.Length)];
				break;
			case GameDataManager.GateType.VC2:
				if (vc2GateIds.Length > 0) gateId = vc2GateIds[Random.Range(0, vc2GateIds.Length)];
				break;
		}
		CreateObsticleById(direction, speed, gateId);
	}

	/// <summary>
	/// Maps a gate id to one scenario and its sounds. Ids without a case create nothing. Saw and
	/// zubastik sounds start after 0.5 s, while spike and token sounds play at once.
	/// </summary>
	private void CreateObsticleById(int direction, float speed, int id)
	{
		switch (id)
		{
			case 1:
				CreateSingleSpikeScenario(direction);
				SpikeAppearSound.Play();
				break;
			case 2:
				CreateSpikes(direction, 2);
				SpikeAppearSound.Play();
				break;
			case 3:
				CreateSpikes(direction, 3);
				SpikeAppearSound.Play();
				break;
			case 4:
				CreateSpikes(direction, 4);
				SpikeAppearSound.Play();
				break;
			case 5:
				CreateSawMill(direction, speed);
				SawMillSound.PlayDelayed(0.5f);
				break;
			case 6:
				CreateDoubleSawMillScenario(direction, speed);
				SawMillSound.PlayDelayed(0.5f);
				SpikeAppearSound.Play();
				break;
			case 7:
				// Id 7 is one saw running the opposite way at twice the speed, with a delay of
				// 0.7.
				CreateSawMill(direction * -1, speed * 2, 0.7f);
				SawMillSound.PlayDelayed(0.5f);
				break;
			case 8:
				CreateZubastik(direction, speed);
				CreeperSound.PlayDelayed(0.5f);

				break;
			case 9:
				CreateSpikeBall(false);
				WreckingballSound.Play();
				break;
			case 10:
				CreateSpikeBall(true);
				WreckingballSound.Play();
				break;
			case 11:
				CreateClassicDJScenario(direction);
				DoubleJumpSound.Play();
				SpikeAppearSound.Play();
				break;
			case 12:
				CreateDoubleDJScenario(direction);
				DoubleJumpSound.Play();
				SpikeAppearSound.Play();
				break;
			case 13:
				CreateHellDJScenario(direction);
				DoubleJumpSound.Play();
				SpikeAppearSound.Play();
				break;
			case 14:
				CreateSawDJScenarion(direction, speed);
				DoubleJumpSound.Play();
				SpikeAppearSound.Play();
				SawMillSound.PlayDelayed(0.5f);
				break;
			case 15:
				CreateSpikeSkullScenarion(direction);
				SpikeAppearSound.Play();
				break;
			case 16:
				CreateDJSkullScenario(direction);
				DoubleJumpSound.Play();
				break;
			case 17:
				CreateTwoSpikeSkullScenarion(direction);
				SpikeAppearSound.Play();
				break;
			case 18:
				CreateEasyDoubleSpike(direction);
				SpikeAppearSound.Play();
				break;
			case 19:
				CreateMediumDoubleSpike(direction);
				SpikeAppearSound.Play();
				break;
			case 20:
				CreateSeperatedJumpSkullScenario(direction);
				SpikeAppearSound.Play();
				break;
			case 21:
				// Id 21 is id 20 with the sides swapped by negating direction.
				CreateSeperatedJumpSkullScenario(direction * -1);
				SpikeAppearSound.Play();
				break;
			case 22:
				CreateTwoSpikeTwoSkullScenarion(direction);
				SpikeAppearSound.Play();
				break;
			case 23:
				CreateTwoSpikeCloseTwoSkullScenarion(direction);
				SpikeAppearSound.Play();
				break;
			case 24:
				CreateTripleSpikeScenarion(direction);
				SpikeAppearSound.Play();
				break;
			case 25:
				CreateOnlySkullScenarion(direction);
				break;
		}
	}

	/// <summary>
	/// Puts spikes on slots 2, 5 and 8. The order of the calls does not change where they land.
	/// </summary>
	private void CreateTripleSpikeScenarion(int direction)
	{
		int counter = 2;
		int counter1 = 5;
		int counter2 = 8;
		if (direction == 1)
		{
			// Mirror example with the default 9 slots: 9 - 2 - 1 = 6, and likewise 5 becomes 3 and
			// 8 becomes 0.
			counter = spikePositionArray.Count - counter - 1;
			counter1 = spikePositionArray.Count - counter1 - 1;
			counter2 = spikePositionArray.Count - counter2 - 1;
		}
		CreateSingleSpike(spikePositionArray[counter].x,
						  spikePositionArray[counter].y,
						  spikePositionArray[counter].z);
		CreateSingleSpike(spikePositionArray[counter2].x,
						  spikePositionArray[counter2].y,
						  spikePositionArray[counter2].z);

		CreateSingleSpike(spikePositionArray[counter1].x,
						  spikePositionArray[counter1].y,
						  spikePositionArray[counter1].z);
	}

	/// <summary>
	/// Spikes on slots 3 and 7 (5 and 1 when mirrored with 9 slots), each with a skull token placed
	/// 300 higher in y.
	/// </summary>
	private void CreateTwoSpikeTwoSkullScenarion(int direction)
	{
		int counter = 3;
		int counter1 = 7;
		if (direction == 1)
		{
			counter = spikePositionArray.Count - counter - 1;
			counter1 = spikePositionArray.Count - counter1 - 1;
		}
		CreateSingleSpike(spikePositionArray[counter].x,
						  spikePositionArray[counter].y,
						  spikePositionArray[counter].z);
		CreateSingleSpike(spikePositionArray[counter1].x,
						  spikePositionArray[counter1].y,
						  spikePositionArray[counter1].z);
		CreateSkullToken(spikePositionArray[counter1].x,
						 spikePositionArray[counter1].y + 300,
						 spikePositionArray[counter1].z);
		CreateSkullToken(spikePositionArray[counter].x,
						 spikePositionArray[counter].y + 300,
						 spikePositionArray[counter].z);
	}

	/// <summary>
	/// Same layout as CreateTwoSpikeTwoSkullScenarion, but on slots 3 and 6, three apart instead of
	/// four.
	/// </summary>
	private void CreateTwoSpikeCloseTwoSkullScenarion(int direction)
	{
		int counter = 3;
		int counter1 = 6;
		if (direction == 1)
		{
			counter = spikePositionArray.Count - counter - 1;
			counter1 = spikePositionArray.Count - counter1 - 1;
		}
		CreateSingleSpike(spikePositionArray[counter].x,
						  spikePositionArray[counter].y,
						  spikePositionArray[counter].z);
		CreateSingleSpike(spikePositionArray[counter1].x,
						  spikePositionArray[counter1].y,
						  spikePositionArray[counter1].z);
		CreateSkullToken(spikePositionArray[counter1].x,
						 spikePositionArray[counter1].y + 300,
						 spikePositionArray[counter1].z);
		CreateSkullToken(spikePositionArray[counter].x,
						 spikePositionArray[counter].y + 300,
						 spikePositionArray[counter].z);
	}

	/// <summary>
	/// Uses the 10-entry row. When direction is not 1, the skull sits above slot 10 - 3 - 1 = 6 and
	/// the spike stands on slot 3. Direction 1 swaps the two.
	/// </summary>
	private void CreateSeperatedJumpSkullScenario(int direction)
	{
		int counter = 3;
		int counter1 = spikeDJPositionArray.Count - counter - 1;
		if (direction == 1)
		{
			counter1 = 3;
			counter = spikeDJPositionArray.Count - counter - 1;
		}
		CreateSkullToken(spikeDJPositionArray[counter1].x,
						 spikeDJPositionArray[counter1].y + 300,
						 spikeDJPositionArray[counter1].z);
		CreateSingleSpike(spikeDJPositionArray[counter].x,
						  spikeDJPositionArray[counter].y,
						  spikeDJPositionArray[counter].z);
	}

	private void CreateMediumDoubleSpike(int direction)
	{
		// The first slot is 2 to 4 and the second is always two further on (4 to 6). Mirrored with
		// 9 slots, 2 and 4 become 6 and 4.
		int counter = Random.Range(2, 5);
		int counter1 = counter + 2;

		if (direction == 1)
		{
			counter = spikePositionArray.Count - counter - 1;
			counter1 = spikePositionArray.Count - counter1 - 1;
		}

		CreateSingleSpike(spikePositionArray[counter].x,
						  spikePositionArray[counter].y,
						  spikePositionArray[counter].z);
		CreateSingleSpike(spikePositionArray[counter1].x,
						  spikePositionArray[counter1].y,
						  spikePositionArray[counter1].z);
	}

	private void CreateEasyDoubleSpike(int direction)
	{
		int counter = Random.Range(2, 4);
		// The first slot is 2 or 3 and the gap is 3 or 4, so the second slot falls between 5 and
		// 7. With 9 slots every index stays in range.
		int counter1 = counter + Random.Range(3, 5);

		if (direction == 1)
		{
			counter = spikePositionArray.Count - counter - 1;
			counter1 = spikePositionArray.Count - counter1 - 1;
		}

		CreateSingleSpike(spikePositionArray[counter].x,
						  spikePositionArray[counter].y,
						  spikePositionArray[counter].z);
		CreateSingleSpike(spikePositionArray[counter1].x,
						  spikePositionArray[counter1].y,
						  spikePositionArray[counter1].z);
	}

	/// <summary>
	/// Two saws, the second delayed by 0.65, plus spikes on slots 4 and 6 (4 and 2 when mirrored
	/// with 9 slots).
	/// </summary>
	private void CreateDoubleSawMillScenario(int direction, float speed)
	{
		CreateSawMill(direction, speed);
		CreateSawMill(direction, speed, 0.65f);
		int counter1 = 4;
		int counter2 = 6;
		if (direction == 1)
		{
			counter1 = spikePositionArray.Count - counter1 - 1;
			counter2 = spikePositionArray.Count - counter2 - 1;
		}
		CreateSingleSpike(spikePositionArray[counter1].x,
						  spikePositionArray[counter1].y,
						  spikePositionArray[counter1].z);
		CreateSingleSpike(spikePositionArray[counter2].x,
						  spikePositionArray[counter2].y,
						  spikePositionArray[counter2].z);
	}

	/// <summary>
	/// Takes a skull from its pool, places it, and tracks it so ClearObsticles or
	/// RemoveCollectibleSkull can later drop it.
	/// </summary>
	private void CreateSkullToken(float positionX, float positionY, float positionZ)
	{
		GameObject skullColObject = skullPool.Object;
		skullColObject.transform.position = new Vector3(positionX, positionY, positionZ);
		collectiblesSkullsOnScreen.Add(skullColObject);
	}

	/// <summary>
	/// Same as CreateSkullToken, but for the double-jump pool and list.
	/// </summary>
	private void CreateDoubleJumpToken(float positionX, float positionY, float positionZ)
	{
		GameObject dJColObject = djPool.Object;
		dJColObject.transform.position = new Vector3(positionX, positionY, positionZ);
		collectiblesDJsOnScreen.Add(dJColObject);
	}

	/// <summary>
	/// Raises the spike by spikeLevelHeight after placing it. ClearObsticles later calls
	/// LowerSpikes on every tracked spike.
	/// </summary>
	private void CreateSingleSpike(float positionX, float positionY, float positionZ)
	{
		GameObject spikeObiect = spikePool.Object;
		spikeObiect.transform.position = new Vector3(positionX, positionY, positionZ);
		spikeObiect.GetComponent<ObsticleSpikeScript>().RaiseSpikes(spikeLevelHeight);
		spikesOnScreen.Add(spikeObiect);
	}

	/// <summary>
	/// The saw starts at x = -direction * 1500 * scaler on the slot row, on the side opposite its
	/// direction. For example, direction 1 starts at -1500 * scaler. A delay of 0 starts it without
	/// delay.
	/// </summary>
	private void CreateSawMill(int direction, float speed, float delay = 0)
	{
		GameObject sawMillObject = sawMillPool.Object;
		sawMillObject.GetComponent<ObsticleSawMillScript>()
					 .StartSawMovement(direction,
									   speed,
									   new Vector3(-1 * direction * 1500 * scaler, obsticleYPosition, 0),
									   delay);
		sawMillsOnScreen.Add(sawMillObject);
	}

	/// <summary>
	/// Takes neither direction nor speed. Only the jump flag from ids 9 and 10 reaches the swing.
	/// </summary>
	private void CreateSpikeBall(bool jump)
	{
		GameObject spikeBallObject = spikeBallPool.Object;
		spikeBallObject.GetComponent<ObsticleSpikeBallScript>().StartSpikeBallSwing(jump);
		spikeBallsOnScreen.Add(spikeBallObject);
	}

	/// <summary>
	/// Starts like a saw, from the side opposite direction with no delay. Unlike the other
	/// obstacles, it stays tracked until its GameObject deactivates.
	/// </summary>
	private void CreateZubastik(int direction, float speed)
	{
		GameObject zubastikObject = zubastikPool.Object;
		zubastikObject.GetComponent<ObsticleZubastikScript>()
					  .StartZuybastikMovement(direction,
											  speed,
											  new Vector3(-1 * direction * 1500 * scaler, obsticleYPosition, 0));
		zubastiksOnScreen.Add(zubastikObject);
	}

	/// <summary>
	/// A spike on DJ slot 5 (4 when mirrored, since 10 - 5 - 1 = 4) with a double-jump token 300
	/// above it, plus two saws, the second delayed by 0.3.
	/// </summary>
	private void CreateSawDJScenarion(int direction, float speed)
	{
		int counter = 5;
		if (direction == 1)
		{
			counter = spikeDJPositionArray.Count - counter - 1;
		}
		CreateSawMill(direction, speed);
		CreateSawMill(direction, speed, 0.3f);
		CreateSingleSpike(spikeDJPositionArray[counter].x,
						  spikeDJPositionArray[counter].y,
						  spikeDJPositionArray[counter].z);
		CreateDoubleJumpToken(spikeDJPositionArray[counter].x,
							  spikeDJPositionArray[counter].y + 300,
							  spikeDJPositionArray[counter].z);
	}

	/// <summary>
	/// A single skull 300 above DJ slot 5, or slot 4 when mirrored.
	/// </summary>
	private void CreateOnlySkullScenarion(int direction)
	{
		int counter = 5;
		if (direction == 1)
		{
			counter = spikeDJPositionArray.Count - counter - 1;
		}
		CreateSkullToken(spikeDJPositionArray[counter].x,
						 spikeDJPositionArray[counter].y + 300,
						 spikeDJPositionArray[counter].z);
	}

	/// <summary>
	/// Same slot choice as CreateOnlySkullScenarion, but with a spike below and the skull only 250
	/// higher.
	/// </summary>
	private void CreateSpikeSkullScenarion(int direction)
	{
		int counter = 5;
		if (direction == 1)
		{
			counter = spikeDJPositionArray.Count - counter - 1;
		}
		CreateSingleSpike(spikeDJPositionArray[counter].x,
						  spikeDJPositionArray[counter].y,
						  spikeDJPositionArray[counter].z);
		CreateSkullToken(spikeDJPositionArray[counter].x,
						 spikeDJPositionArray[counter].y + 250,
						 spikeDJPositionArray[counter].z);
	}

	/// <summary>
	/// Spikes on slots 3 and 7 with a skull above slot 5 between them. Mirrored with 9 slots, these
	/// become 5, 1 and 3.
	/// </summary>
	private void CreateTwoSpikeSkullScenarion(int direction)
	{
		int counter = 3;
		int counter1 = 5;
		int counter2 = 7;
		if (direction == 1)
		{
			counter = spikePositionArray.Count - counter - 1;
			counter1 = spikePositionArray.Count - counter1 - 1;
			counter2 = spikePositionArray.Count - counter2 - 1;
		}
		CreateSingleSpike(spikePositionArray[counter].x,
						  spikePositionArray[counter].y,
						  spikePositionArray[counter].z);
		CreateSingleSpike(spikePositionArray[counter2].x,
						  spikePositionArray[counter2].y,
						  spikePositionArray[counter2].z);
		CreateSkullToken(spikePositionArray[counter1].x,
						 spikePositionArray[counter1].y + 300,
						 spikePositionArray[counter1].z);
	}

	/// <summary>
	/// Picks slot 3, 4 or 5. Mirroring with 9 slots maps this to 5, 4 or 3, the same set.
	/// </summary>
	private void CreateSingleSpikeScenario(int direction)
	{
		int counter = Random.Range(3, 6);
		if (direction == 1)
		{
			counter = spikePositionArray.Count - counter - 1;
		}
		CreateSingleSpike(spikePositionArray[counter].x,
						  spikePositionArray[counter].y,
						  spikePositionArray[counter].z);
	}

	/// <summary>
	/// Covers DJ slots 4 to 6, with 5 spikes and a double-jump token above slot 5.
	/// </summary>
	private void CreateClassicDJScenario(int direction)
	{
		int counter1 = 4;
		int counter2 = 7;

		if (direction == 1)
		{
			// Both bounds are swapped rather than mirrored one by one so the loop still runs
			// upward: [4, 7) becomes [10 - 7, 10 - 4) = [3, 6), and the token moves to slot 4.
			int counter3 = counter1;
			counter1 = spikeDJPositionArray.Count - counter2;
			counter2 = spikeDJPositionArray.Count - counter3;
		}
		for (int i = counter1; i < counter2; ++i)
		{
			// The last slot in the range gets a single spike. Every other slot also gets one
			// halfway to the next slot, so a run of n slots makes 2n - 1 spikes.
			if (i == counter2 - 1)
			{
				CreateSingleSpike(spikeDJPositionArray[i].x,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
			}
			else
			{
				CreateSingleSpike(spikeDJPositionArray[i].x,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
				CreateSingleSpike((spikeDJPositionArray[i].x + spikeDJPositionArray[i + 1].x) / 2,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
			}
			if (i == counter1 + 1)
			{
				CreateDoubleJumpToken(spikeDJPositionArray[i].x,
									  spikeDJPositionArray[i].y + 300,
									  spikeDJPositionArray[i].z);
			}
		}
	}

	/// <summary>
	/// The range [3, 7) mirrors onto itself, so direction does not change this layout: 7 spikes on
	/// DJ slots 3 to 6.
	/// </summary>
	private void CreateHellDJScenario(int direction)
	{
		int counter1 = 3;
		int counter2 = 7;
		if (direction == 1)
		{
			int counter3 = counter1;
			counter1 = spikeDJPositionArray.Count - counter2;
			counter2 = spikeDJPositionArray.Count - counter3;
		}
		for (int i = counter1; i < counter2; ++i)
		{
			if (i == counter2 - 1)
			{
				CreateSingleSpike(spikeDJPositionArray[i].x,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
			}
			else
			{
				CreateSingleSpike(spikeDJPositionArray[i].x,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
				CreateSingleSpike((spikeDJPositionArray[i].x + spikeDJPositionArray[i + 1].x) / 2,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
			}
			// Tokens at i = 4 and i = 6 sit halfway back toward slot i - 1. Since i starts at
			// counter1, i - 1 is never below 0 here.
			if (i == counter1 + 1 || i == counter2 - 1)
			{
				CreateDoubleJumpToken((spikeDJPositionArray[i].x + spikeDJPositionArray[i - 1].x) / 2,
									  spikeDJPositionArray[i].y + 300,
									  spikeDJPositionArray[i].z);
			}
		}
	}

	/// <summary>
	/// Spikes on DJ slots [5, 8) with a lone token above slot 2. Mirrored, the spikes are on [2, 5)
	/// and the token is above slot 10 - 2 - 1 = 7.
	/// </summary>
	private void CreateDoubleDJScenario(int direction)
	{
		int counter1 = spikeDJPositionArray.Count - 5;
		int counter2 = spikeDJPositionArray.Count - 2;
		int counter3 = 2;
		if (direction == 1)
		{
			int counter4 = counter1;
			counter1 = spikeDJPositionArray.Count - counter2;
			counter2 = spikeDJPositionArray.Count - counter4;
			counter3 = spikeDJPositionArray.Count - counter3 - 1;
		}

		for (int i = counter1; i < counter2; ++i)
		{
			if (i == counter2 - 1)
			{
				CreateSingleSpike(spikeDJPositionArray[i].x,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
			}
			else
			{
				CreateSingleSpike(spikeDJPositionArray[i].x,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
				CreateSingleSpike((spikeDJPositionArray[i].x + spikeDJPositionArray[i + 1].x) / 2,
								  spikeDJPositionArray[i].y,
								  spikeDJPositionArray[i].z);
			}
		}
		CreateDoubleJumpToken(spikeDJPositionArray[counter3].x,
							  spikeDJPositionArray[counter3].y + 300,
							  spikeDJPositionArray[counter3].z);
	}

	/// <summary>
	/// A skull 500 up above DJ slot 10 - 3 - 2 = 5 and a double-jump token above slot 3. Direction
	/// 1 swaps them, putting the skull on slot 3 and the token on slot 5.
	/// </summary>
	private void CreateDJSkullScenario(int direction)
	{
		int counter = 3;
		int counter1 = spikeDJPositionArray.Count - counter - 2;
		if (direction == 1)
		{
			counter1 = 3;
			counter = spikeDJPositionArray.Count - counter - 2;
		}
		CreateSkullToken(spikeDJPositionArray[counter1].x,
						 spikeDJPositionArray[counter1].y + 500,
						 spikeDJPositionArray[counter1].z);
		CreateDoubleJumpToken(spikeDJPositionArray[counter].x,
							  spikeDJPositionArray[counter].y + 300,
							  spikeDJPositionArray[counter].z);
	}

	/// <summary>
	/// Tells every tracked spike, saw, token and spike ball to end, then empties those lists.
	/// </summary>
	public void ClearObsticles()
	{
		if (spikesOnScreen.Count > 0)
		{
			foreach (GameObject spikeGO in spikesOnScreen)
			{
				spikeGO.GetComponent<ObsticleSpikeScript>().LowerSpikes();
			}
			spikesOnScreen.Clear();
		}
		if (sawMillsOnScreen.Count > 0)
		{
			foreach (GameObject sawMillGO in sawMillsOnScreen)
			{
				sawMillGO.GetComponent<ObsticleSawMillScript>().KillSaw();
			}
			sawMillsOnScreen.Clear();
		}
		if (collectiblesDJsOnScreen.Count > 0)
		{
			foreach (GameObject collectibleDJsGO in collectiblesDJsOnScreen)
			{
				collectibleDJsGO.GetComponent<DJCollectibleScript>().KillCollectible();
			}
			collectiblesDJsOnScreen.Clear();
		}
		if (collectiblesSkullsOnScreen.Count > 0)
		{
			foreach (GameObject collectibleSkullsGO in collectiblesSkullsOnScreen)
			{
				collectibleSkullsGO.GetComponent<SkullCollectibleScript>().KillCollectible();
			}
			collectiblesSkullsOnScreen.Clear();
		}
		if (spikeBallsOnScreen.Count > 0)
		{
			foreach (GameObject spikeBallGO in spikeBallsOnScreen)
			{
				spikeBallGO.GetComponent<ObsticleSpikeBallScript>().KillSpikeBall();
			}
			spikeBallsOnScreen.Clear();
		}
		if (zubastiksOnScreen.Count > 0)
		{
			// Inactive zubastiks are gathered first and removed afterwards, because removing from
			// zubastiksOnScreen inside its own foreach would throw InvalidOperationException.
			// Active zubastiks get no call and stay listed.
			List<GameObject> zubasticksToDestroy = new List<GameObject>();
			foreach (GameObject zubastikGO in zubastiksOnScreen)
			{
				if (!zubastikGO.activeSelf)
				{
					zubasticksToDestroy.Add(zubastikGO);
				}
			}

			foreach (var zubastikGO in zubasticksToDestroy)
			{
				zubastiksOnScreen.Remove(zubastikGO);
			}
			zubasticksToDestroy.Clear();
		}
	}

	void CreateSpikes(int direction, int spikeAmount)
	{
		// Clamps the request, then chooses random slots with no two spikes next to each other.
		if (spikeAmount > maxSpikeAmount)
		{
			spikeAmount = maxSpikeAmount;
		}
		List<int> availableObsticleSlots = new List<int>();
		for (int i = 0; i < spikePositionArray.Count; i++)
		{
			availableObsticleSlots.Add(i);
		}

		// The two outer slots on the side named by direction are excluded: the last two when
		// direction is 1, otherwise the first two.
		if (direction == 1)
		{
			availableObsticleSlots.RemoveAt(availableObsticleSlots.Count - 1);
			availableObsticleSlots.RemoveAt(availableObsticleSlots.Count - 1);
		}
		else
		{
			availableObsticleSlots.RemoveAt(0);
			availableObsticleSlots.RemoveAt(0);
		}

		// Each pass places a spike on a random remaining slot, then removes that slot and any
		// neighbour slot still available. When the list runs out early, fewer spikes than
		// requested are placed.
		for (int i = 0; i < spikeAmount; i++)
		{
			if (availableObsticleSlots.Count > 0)
			{
				int appearedObsticleIndex = Random.Range(0, availableObsticleSlots.Count);
				CreateSingleSpike(spikePositionArray[availableObsticleSlots[appearedObsticleIndex]].x,
								  spikePositionArray[availableObsticleSlots[appearedObsticleIndex]].y,
								  spikePositionArray[availableObsticleSlots[appearedObsticleIndex]].z);
				// A single remaining slot is used up by this spike.
				if (availableObsticleSlots.Count == 1)
				{
					availableObsticleSlots.Clear();
				}
				else if (appearedObsticleIndex == 0)
				{
					// At the front of the list, only the following entry can be a neighbour.
					if (availableObsticleSlots[appearedObsticleIndex] + 1 ==
						availableObsticleSlots[appearedObsticleIndex + 1])
					{
						availableObsticleSlots.RemoveAt(appearedObsticleIndex);
						availableObsticleSlots.RemoveAt(appearedObsticleIndex);
					}
					else
					{
						availableObsticleSlots.RemoveAt(appearedObsticleIndex);
					}
				}
				else if (appearedObsticleIndex == availableObsticleSlots.Count - 1)
				{
					// At the end of the list, only the preceding entry can be a neighbour.
					// Removing at index - 1 twice removes that neighbour and then the chosen slot,
					// which has shifted down.
					if (availableObsticleSlots[appearedObsticleIndex] - 1 ==
						availableObsticleSlots[appearedObsticleIndex - 1])
					{
						availableObsticleSlots.RemoveAt(appearedObsticleIndex - 1);
						availableObsticleSlots.RemoveAt(appearedObsticleIndex - 1);
					}
					else
					{
						availableObsticleSlots.RemoveAt(appearedObsticleIndex);
					}
				}
				else
				{
					// Example: with [2,3,4,5,6,7,8], picking index 2 (slot 4) removes 3. Slot 5
					// then sits at index 2 and is removed too. Finally slot 4, now at index 1, is
					// removed, leaving [2,6,7,8].
					if (availableObsticleSlots[appearedObsticleIndex] - 1 ==
						availableObsticleSlots[appearedObsticleIndex - 1])
					{
						availableObsticleSlots.RemoveAt(appearedObsticleIndex - 1);
						if (availableObsticleSlots[appearedObsticleIndex] - 1 ==
							availableObsticleSlots[appearedObsticleIndex - 1])
						{
							availableObsticleSlots.RemoveAt(appearedObsticleIndex);
						}
						availableObsticleSlots.RemoveAt(appearedObsticleIndex - 1);
					}
					else
					{
						if (availableObsticleSlots[appearedObsticleIndex] + 1 ==
							availableObsticleSlots[appearedObsticleIndex + 1])
						{
							availableObsticleSlots.RemoveAt(appearedObsticleIndex + 1);
						}
						availableObsticleSlots.RemoveAt(appearedObsticleIndex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Slot i sits at -winSize.x + i * xUnit for odd i starting at 3. With spikeSlots 11, xUnit is
	/// winSize.x / 11 and i runs from 3 to 19. That gives 9 positions, each end 3 units in from its
	/// screen edge.
	/// </summary>
	void InitSpikePositionArray()
	{
		spikePositionArray = new List<Vector3>();
		float xUnit = winSize.x / spikeSlots;
		for (int i = 3; i < spikeSlots * 2 - 2; i += 2)
		{
			spikePositionArray.Add(new Vector3((-1 * winSize.x) + (xUnit * i), obsticleYPosition, 0));
		}

		spikeDJPositionArray = new List<Vector3>();
		// The DJ row always uses 12 units and i from 3 to 21, giving 10 positions that are also 3
		// units in from each edge.
		xUnit = winSize.x / 12;
		for (int i = 3; i < 11 * 2; i += 2)
		{
			spikeDJPositionArray.Add(new Vector3((-1 * winSize.x) + (xUnit * i), obsticleYPosition, 0));
		}
	}

	/// <summary>
	/// Stops tracking the token so a later ClearObsticles does not call KillCollectible on it.
	/// List.Remove does nothing if the token is absent.
	/// </summary>
	public void RemoveCollectibleDJ(GameObject dj)
	{
		collectiblesDJsOnScreen.Remove(dj);
	}

	public void RemoveCollectibleSkull(GameObject skull)
	{
		collectiblesSkullsOnScreen.Remove(skull);
	}

	/// <summary>
	/// PauseGame does nothing unless the PauseScript's pauseEnabled is true, which SetPause
	/// controls.
	/// </summary>
	public void Pause()
	{
		pauseLayer.GetComponent<PauseScript>().PauseGame();
	}

	public void SetPause(bool enabled)
	{
		pauseLayer.GetComponent<PauseScript>().pauseEnabled = enabled;
	}
}
