/*
 * Runs the skin-selection carousel. It builds one row of spike objects from the inspector arrays,
 * lets the player drag the row and snap it to a skin, tracks which regular and special skins are
 * unlocked, and starts the game with the chosen skin or a random one. Unlock state is kept in
 * ExtendedPlayerPrefs and in cached flags: InitParams reads it, ResetSpikes copies it onto each
 * spike's SpikeSwipeScript, and HandleSwipeLabel and ResetCanvas refresh the labels. Regular skins
 * are paid for in skulls through the skull counter, and special skins through IAP.Purchase. The
 * row is laid out as the random spike, then the special spikes in reverse array order, then the
 * regular spikes, so a spike's list index is its skin index plus leftSpikes.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using QUADETRA;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRAUtils;
using QUADETRA.POAIAP;

public class SpikeSelectionScript : MonoBehaviour {

  private const int IM_RICH_BONUS = 10000;

  /// <summary>
  /// Inspector data for a skin bought through IAP. Its price is held as text and handed whole to
  /// SetSpikeTypeAndPrice. Bonus is the number of skulls granted when the purchase succeeds.
  /// </summary>
  [System.Serializable]
  public struct SpecialSpike
  {
    public string ballName;
    public string price;
    public string description;
    public int bonus;
    public Sprite spikeHeadSprite;
    public Sprite lockSprite;
    public SpikeType type;
    public AudioClip spikeSound;
  }

  /// <summary>
  /// Inspector data for a regular skin. Price is a skull amount passed to MakePurchase. The last
  /// entry of spikeArray is never counted as buyable, and the last spike in the row is marked
  /// ComingSoon.
  /// </summary>
  [System.Serializable]
  public struct Spike
  {
    public string ballName;
	public int price;
    public Sprite spikeHeadSprite;
    public Sprite lockSprite;
    public AudioClip spikeSound;
  }

  /// <summary>
  /// Selects how a spike is unlocked. Regular skins cost skulls, and each special type maps to one
  /// IAP product and one cached flag.
  /// </summary>
  public enum SpikeType
  {
    Regular = 0,
    RemoveAds = 1,
    Doubler = 2,
    Revenant = 3,
    ImRich = 4,
    ComingSoon = 5,
  }

  /// <summary>
  /// Raised once per StartGame, after the skin index and second-life flag have been written to
  /// GameDataManager.
  /// </summary>
  public static event System.Action GameStartEvent;
  public static event System.Action UnlockAllPurchasedEvent;

  /// <summary>
  /// The whole carousel row. Index 0 is the random spike, indices 1 to specialSpikes.Length are the
  /// special spikes, and the regular spikes come after them.
  /// </summary>
  private List<GameObject> spikes;

  /// <summary>
  /// Sprite-only wrapper passed to the random spike's randomizer.
  /// </summary>
  [System.Serializable]
  public struct SpikeSkins{
    public Sprite spikeHeadSprite;
  }

  //We need this for creating different skins

  public SpecialSpike[] specialSpikes;
  /// <summary>
  /// Regular skins in unlock order. Index spikesOpen is the next skin the player can buy.
  /// </summary>
  public Spike[] spikeArray;

  public GameObject spikePrefab;

  /// <summary>
  /// World-space gap between neighbouring spikes. The drag limits, the snap targets and the depth
  /// offset are all multiples of it.
  /// </summary>
  public float distanceBetweenSkins = 300f;
  /// <summary>
  /// Vertical position at which every spike is instantiated.
  /// </summary>
  public float selectionHeight;
  public GameObject pleaseWait;

  /// <summary>
  /// Gates the whole of Update.
  /// </summary>
  private bool enabledNow = true;

  /// <summary>
  /// Set to false while the shop or the please-wait panel is open, so a new drag cannot start.
  /// </summary>
  private bool enableTouch = true;

  /// <summary>
  /// Number of unlocked regular skins, which is also the index of the next locked one. Once every
  /// skin is unlocked it is held at spikeArray.Length - 2 and allSpikesUnlocked is set instead.
  /// </summary>
  private int spikesOpen;
  private float xPosition;
  private bool touching;
  /// <summary>
  /// Progress of the current snap animation from 0 to 1. A value of 1 or more means no snap is
  /// running.
  /// </summary>
  private float lerpTime = 1f;

  /// <summary>
  /// Amount added to lerpTime each frame. The snap helpers overwrite it.
  /// </summary>
  private float lerpAmount = 0.1f;

  /// <summary>
  /// True when SpikesUnlocked reached spikeArray.Length - 1. It adds spikeArray[spikesOpen] to the
  /// unlocked set.
  /// </summary>
  private bool allSpikesUnlocked;

  /// <summary>
  /// Start and target of the snap lerp for spikes[0].
  /// </summary>
  private Vector3 lastAnchoredPosition, positionToLerp;

  private GameObject normalSkinSign,specialSign;
  private SkullCounterScript skullCounter;

  /// <summary>
  /// Number of row slots in front of the regular skins: the random spike plus one per special
  /// spike. It turns a skin index into a list index.
  /// </summary>
  private int leftSpikes;

  private bool adsRemoved;
  private bool coinDoubler;
  private bool revenant;
  private bool imRich;
  private bool allUnlocked;

  /// <summary>
  /// Cached on first use by HandleSwipeLabel.
  /// </summary>
  private Text skinCounter;

  /// <summary>
  /// Frame counts, not seconds. The release logic compares their difference against 15 frames.
  /// </summary>
  private float startTouchTime;
  private float endTouchTime;
  private float startTouchXPosition;
  private float endTouchXPosition;
  /// <summary>
  /// Latches after the first StartGame so that repeated presses cannot start the game twice.
  /// </summary>
  private bool startPressed;

  /// <summary>
  /// InitParams must run first, because CreateSpikes needs leftSpikes, spikesOpen and the purchase
  /// flags. ResetCanvas also reads spikesOpen.
  /// </summary>
  void Awake()
  {
    InitParams();

    spikes = new List<GameObject>();

    CreateSpikes();
    ResetCanvas();

    // Seeds the lerp origin with the row's starting position.
    lastAnchoredPosition = spikes[0].transform.position;

    HandleSwipeLabel();
  }

  /// <summary>
  /// Reloads all unlock state from prefs. It is also called again when products or backed-up prefs
  /// are restored.
  /// </summary>
  private void InitParams()
  {
    // For example, 4 special spikes give 5: the random slot plus the 4 special slots.
    leftSpikes = specialSpikes.Length + 1;

    skullCounter = GameObject.FindGameObjectWithTag("SkullCounter").GetComponent<SkullCounterScript>();
    adsRemoved = Cockpit.AdsFree;
    // Each flag is stored as an int, and any non-zero value counts as owned.
    coinDoubler = ExtendedPlayerPrefs.GetInt("CoinDoubler",0) == 0 ? false : true;
    revenant = ExtendedPlayerPrefs.GetInt("Revenant",0) == 0 ? false : true;
    imRich = ExtendedPlayerPrefs.GetInt("ImRich",0) == 0 ? false : true;
    allUnlocked = ExtendedPlayerPrefs.GetBool("AllUnlocked", false);

    normalSkinSign = GameObject.FindGameObjectWithTag("NormalSkinSign");
    specialSign = GameObject.FindGameObjectWithTag("SpecialSkinSign");

    // An owned unlock-all forces the regular count to its maximum, so the mapping below sets
    // allSpikesUnlocked.
    if (allUnlocked)
      ExtendedPlayerPrefs.SetInt("SpikesUnlocked", spikeArray.Length - 1);

    spikesOpen = ExtendedPlayerPrefs.GetInt("SpikesUnlocked", 1);

    // spikeArray.Length - 1 means every buyable regular skin is open. spikesOpen is pulled back
    // one so that spikeArray[spikesOpen] stays a valid price index, and allSpikesUnlocked marks
    // that slot as open too.
    if (spikesOpen == spikeArray.Length - 1)
    {
      spikesOpen = spikeArray.Length - 2;
      allSpikesUnlocked = true;
    }
  }

  /// <summary>
  /// Refreshes the cached flags from prefs and then redraws every spike and label.
  /// </summary>
  private void RestoreProducts()
  {
    InitParams();
    SpikeUnlockNow();
  }

  /// <summary>
  /// The events are static, so each subscription here is matched by a removal in OnDisable. Without
  /// that, a disabled or destroyed selector would keep receiving them.
  /// </summary>
  void OnEnable()
  {
    StoreScript.CloseShopEvent += ShopClosed;
    StoreScript.ShopOpenEvent += ShopOpen;
    StoreScript.ProductsRestored += RestoreProducts;
    MyPrefsBackup.OnRestoreCallback += RestoreProducts;
    UnlockAllButtonScript.AllUnlockedEvent += UnlockAllPurchased;
  }

  /// <summary>
  /// Returns false in three cases: before the second session or after unlock-all is owned, when
  /// everything is already owned, or when the player still has only the first skin and no special
  /// one. In every other case it returns true.
  /// </summary>
  public bool UnlockAllAvailable()
  {
    if (ExtendedPlayerPrefs.GetInt("SessionNumber", 0) < 2 || allUnlocked)
      return false;

    if(IsAllSpecialUnlocked() && allSpikesUnlocked)
      return false;

    if (spikesOpen <= 1 && !coinDoubler && !adsRemoved && !imRich && !revenant)
      return false;

    return true;
  }

  void ShopOpen()
  {
    enableTouch = false;
  }

  /// <summary>
  /// True only when all four special products are owned.
  /// </summary>
  bool IsAllSpecialUnlocked()
  {
    return imRich && revenant && coinDoubler && adsRemoved;
  }
  void OnDisable()
  {
    StoreScript.CloseShopEvent -= ShopClosed;
    StoreScript.ShopOpenEvent -= ShopOpen;
    StoreScript.ProductsRestored -= RestoreProducts;
    MyPrefsBackup.OnRestoreCallback -= RestoreProducts;

    UnlockAllButtonScript.AllUnlockedEvent -= UnlockAllPurchased;
  }

  void ShowShop()
  {
    skullCounter.OpenShopButtonClicked();
  }

  void ShopClosed()
  {
    enableTouch = true;

  }
  /// <summary>
  /// Blocks dragging and shows the wait panel while an IAP request is pending. HidePleaseWait
  /// undoes both.
  /// </summary>
  void ShowPleaseWait()
  {
    enableTouch = false;
    pleaseWait.SetActive(true);
  }

  void HidePleaseWait()
  {
    enableTouch = true;
    pleaseWait.SetActive(false);
  }

  /// <summary>
  /// Returns the position of the first specialSpikes entry with this type, or -1 if there is none.
  /// Because the row is reversed, the spike object for entry k sits at spikes[specialSpikes.Length
  /// - k].
  /// </summary>
  private int GetBallIndexByType(SpikeType type)
  {
    for (int i = 0; i < specialSpikes.Length; i++)
    {
      if (specialSpikes[i].type == type)
        return i;
    }
    return -1;
  }

  /// <summary>
  /// Called from the IAP callback when the purchase succeeds. It persists and flushes the flag,
  /// credits the skin's bonus skulls, plays the unlock animation and sound, and then redraws
  /// everything. RemoveAdsBought, RevenantBought and ImRichBought follow the same steps for their
  /// own products.
  /// </summary>
  private void DoublerBought()
  {
    ExtendedPlayerPrefs.SetInt("CoinDoubler", 1);
    ExtendedPlayerPrefs.Flush();

    HidePleaseWait();

    coinDoubler = true;

    int ballIndex = GetBallIndexByType(SpikeType.Doubler);
    if (ballIndex != -1)
    {
      // The bonus is read from the spike's SpikeSwipeScript, which CreateSpikes filled from the
      // specialSpikes entry.
      skullCounter.CollectSkulls(spikes[specialSpikes.Length - ballIndex].GetComponent<SpikeSwipeScript>().bonusValue, false);
      spikes[specialSpikes.Length - ballIndex].GetComponentInChildren<Animator>().SetTrigger("Unlock");
      RemoveSpecialSign();

      gameObject.GetComponent<AudioSource>().Play();
    }

    // The cached flag must already be true here, because ResetSpikes reads it to unlock the spike.
    SpikeUnlockNow();
    MyPrefsBackup.Backup();
  }

  private void RemoveAdsBought()
  {
    // Ad-free state is kept by Cockpit rather than in an ExtendedPlayerPrefs key, and InitParams
    // reads it back from Cockpit.AdsFree.
    Cockpit.AdsFreeAcquired();

    HidePleaseWait();

    adsRemoved = true;

    int ballIndex = GetBallIndexByType(SpikeType.RemoveAds);
    if (ballIndex != -1)
    {
      skullCounter.CollectSkulls(spikes[specialSpikes.Length - ballIndex].GetComponent<SpikeSwipeScript>().bonusValue, false);
      spikes[specialSpikes.Length - ballIndex].GetComponentInChildren<Animator>().SetTrigger("Unlock");
      RemoveSpecialSign();

      gameObject.GetComponent<AudioSource>().Play();
    }

    SpikeUnlockNow();
    MyPrefsBackup.Backup();
  }

  private void RevenantBought()
  {
    ExtendedPlayerPrefs.SetInt("Revenant", 1);
    ExtendedPlayerPrefs.Flush();

    HidePleaseWait();

    revenant = true;

    int ballIndex = GetBallIndexByType(SpikeType.Revenant);
    if (ballIndex != -1)
    {
      skullCounter.CollectSkulls(spikes[specialSpikes.Length - ballIndex].GetComponent<SpikeSwipeScript>().bonusValue, false);
      spikes[specialSpikes.Length - ballIndex].GetComponentInChildren<Animator>().SetTrigger("Unlock");
      RemoveSpecialSign();

      gameObject.GetComponent<AudioSource>().Play();
    }

    SpikeUnlockNow();
    MyPrefsBackup.Backup();
  }

  private void ImRichBought()
  {
    ExtendedPlayerPrefs.SetInt("ImRich", 1);
    ExtendedPlayerPrefs.Flush();

    HidePleaseWait();

    imRich = true;

    int ballIndex = GetBallIndexByType(SpikeType.ImRich);
    if (ballIndex != -1)
    {
      skullCounter.CollectSkulls(spikes[specialSpikes.Length - ballIndex].GetComponent<SpikeSwipeScript>().bonusValue, false);
      spikes[specialSpikes.Length - ballIndex].GetComponentInChildren<Animator>().SetTrigger("Unlock");
      RemoveSpecialSign();

      gameObject.GetComponent<AudioSource>().Play();
    }

    SpikeUnlockNow();
    MyPrefsBackup.Backup();
  }

  /// <summary>
  /// Used on an IAP failure and when the device is offline. It clears the bought state on every
  /// special spike, not only on the one that was tried.
  /// </summary>
  private void PurchaceFailed()
  {
    HidePleaseWait();

    for (int i = 1; i <= specialSpikes.Length; i++)
      spikes[i].GetComponent<SpikeSwipeScript>().SetBought(false);
  }

  /// <summary>
  /// Marks every special product and every regular skin as owned, then redraws. ResetSpikes,
  /// reached through SpikeUnlockNow, also raises UnlockAllPurchasedEvent because allUnlocked is now
  /// set, so listeners receive it from both places.
  /// </summary>
  private void UnlockAllPurchased()
  {
    Cockpit.AdsFreeAcquired();

    adsRemoved = Cockpit.AdsFree;

    ExtendedPlayerPrefs.SetInt("CoinDoubler", 1);
    ExtendedPlayerPrefs.SetInt("SpecialMusic", 1);
    ExtendedPlayerPrefs.SetInt("Revenant", 1);
    ExtendedPlayerPrefs.SetInt("ImRich", 1);
    ExtendedPlayerPrefs.Flush();

    coinDoubler = true;
    revenant = true;
    imRich = true;
    allUnlocked = true;

    // This is the maximum value, which ResetSpikes maps to allSpikesUnlocked.
    ExtendedPlayerPrefs.SetInt("SpikesUnlocked", spikeArray.Length - 1);

    SpikeUnlockNow();

    if (UnlockAllPurchasedEvent != null)
      UnlockAllPurchasedEvent();

    MyPrefsBackup.Backup();
  }


  /// <summary>
  /// Re-reads spikesOpen from prefs and pushes the lock state, sprites and Go hint onto every
  /// spike. NewSpikeUnlocked changes only the pref, so this method is how a skull purchase takes
  /// effect.
  /// </summary>
  void ResetSpikes()
  {
    spikesOpen = ExtendedPlayerPrefs.GetInt("SpikesUnlocked", 1);

    if (spikesOpen == spikeArray.Length - 1)
    {
      spikesOpen = spikeArray.Length - 2;
      allSpikesUnlocked = true;
    }

    // The Go hint shows only while 7 or fewer regular skins are open.
    if (spikesOpen > 7)
      spikes[0].GetComponent<SpikeSwipeScript>().showGo = false;
    else
      spikes[0].GetComponent<SpikeSwipeScript>().showGo = true;

    // Gives the random spike the current unlocked sprite list, so that it cycles only through
    // owned skins.
    spikes[0].GetComponent<SpikeSwipeScript>().UpdateSkinsForRandomizer(GetUnlockedSpikes());

    for (int i = 1; i <= specialSpikes.Length; i++)
    {
      if ((spikes[i].GetComponent<SpikeSwipeScript>().type == SpikeType.Doubler && coinDoubler) ||
        spikes[i].GetComponent<SpikeSwipeScript>().type == SpikeType.RemoveAds && adsRemoved ||
        spikes[i].GetComponent<SpikeSwipeScript>().type == SpikeType.Revenant && revenant ||
        spikes[i].GetComponent<SpikeSwipeScript>().type == SpikeType.ImRich && imRich)
      {
        spikes[i].GetComponent<SpikeSwipeScript>().isLocked = false;
        spikes[i].GetComponent<SpikeSwipeScript>().ResetName();
      }
      else
        spikes[i].GetComponent<SpikeSwipeScript>().isLocked = true;

      spikes[i].GetComponent<SpikeSwipeScript>().SetSprite();
    }

    // A regular spike is locked when its list index is at or past spikesOpen + leftSpikes. For
    // example, with spikesOpen 3 and leftSpikes 5, indices 5 to 7 are open and index 8 onward is
    // locked.
    for (int i = leftSpikes; i < spikeArray.Length + leftSpikes; i++)
    {
      if (allSpikesUnlocked)
      {
        spikes[i].GetComponent<SpikeSwipeScript>().isLocked = false;
        spikes[i].GetComponent<SpikeSwipeScript>().showGo = false;
      }
      else
      {
        if (spikesOpen > 7)
          spikes[i].GetComponent<SpikeSwipeScript>().showGo = false;
        else
          spikes[i].GetComponent<SpikeSwipeScript>().showGo = true;

        if (i >= spikesOpen + leftSpikes)
          spikes[i].GetComponent<SpikeSwipeScript>().isLocked = true;
        else
          spikes[i].GetComponent<SpikeSwipeScript>().isLocked = false;
      }

      spikes[i].GetComponent<SpikeSwipeScript>().SetSprite();
    }

    HandleSwipeLabel();

    // Also raised when everything was bought one product at a time, so listeners can hide
    // unlock-all offers.
    if (allUnlocked || (IsAllSpecialUnlocked() && allSpikesUnlocked))
    {
      if (UnlockAllPurchasedEvent != null)
        UnlockAllPurchasedEvent();
    }
  }

  /// <summary>
  /// Shows owned skins over the total. For example, with 4 special spikes, 20 regular entries,
  /// spikesOpen 5 and only the doubler owned, the label reads 6/23. The last regular entry is left
  /// out of the total.
  /// </summary>
  private void HandleSwipeLabel()
  {
    if (skinCounter == null)
      skinCounter = GameObject.FindGameObjectWithTag("SkinCounterLabel").GetComponent<Text>();

    int extraSkins = (coinDoubler ? 1 : 0) + (adsRemoved ? 1 : 0) + (revenant ? 1 : 0) + (imRich ? 1 : 0);
    skinCounter.text = ((allSpikesUnlocked ? spikeArray.Length - 1 : spikesOpen) + extraSkins) + "/" + (specialSpikes.Length + spikeArray.Length - 1);
  }

  /// <summary>
  /// Shows the skull price of the next locked regular skin.
  /// </summary>
  void ResetCanvas()
  {
    GameObject.FindGameObjectWithTag("BallPriceLabel").GetComponent<Text>().text = spikeArray[spikesOpen].price.ToString();
  }


	/// <summary>
	/// Builds the same ordered set of owned skins as GetUnlockedSpikes and picks one uniformly.
	/// Special skins are added as -(i + 1), which matches the skin index CreateSpikes gave them.
	/// Passing -leftSpikes as the continue index makes the random spike play the start animation
	/// and be stored as the last used skin, while the picked skin supplies the audio and the game's
	/// skin index.
	/// </summary>
	public void StartGameWithRandomSpike()
  {
    List<int> skinIndexes = new List<int>();

    for (int i = specialSpikes.Length - 1; i >= 0; i--)
    {
      if ((specialSpikes[i].type == SpikeType.Doubler && coinDoubler) ||
        specialSpikes[i].type == SpikeType.RemoveAds && adsRemoved ||
        specialSpikes[i].type == SpikeType.Revenant && revenant ||
        specialSpikes[i].type == SpikeType.ImRich && imRich)
        skinIndexes.Add((i + 1) * -1);
    }

    // Regular skins 0 to spikesOpen - 1 are open. The spikesOpen slot is added only when
    // everything is unlocked.
    for (int i = 0; i < spikesOpen; i++)
      skinIndexes.Add(i);

    if (allSpikesUnlocked)
      skinIndexes.Add(spikesOpen);

    // Random.Range with int arguments excludes the upper bound, so every list entry can be picked.
    StartGame(skinIndexes[Random.Range(0, skinIndexes.Count)],  -leftSpikes);
  }

  //Start the game
  public void StartGame(int skinIndex,int skinIndexForContinue = -77, bool reset = false)
  {
    // skinIndexForContinue picks the spike that animates and is saved as LastUsedSkinIndex.
    // skinIndex picks the sound, the second life and GameDataManager.startSkinIndex. The default
    // of -77 makes both the same.
    if (!startPressed)
    {
      startPressed = true;

      if (skinIndexForContinue == -77)
        skinIndexForContinue = skinIndex;

      PlayerPrefs.SetInt("LastUsedSkinIndex", skinIndexForContinue);

      //Set trigger start to activate animation
      spikes[skinIndexForContinue + leftSpikes].GetComponent<Animator>().SetTrigger("Start");

      //Close left and right spike
      if (skinIndexForContinue + leftSpikes > 0)
        spikes[skinIndexForContinue + leftSpikes - 1].GetComponent<Animator>().SetTrigger("Close");

      if (skinIndexForContinue + leftSpikes < spikes.Count)
        spikes[skinIndexForContinue + leftSpikes + 1].GetComponent<Animator>().SetTrigger("Close");

      // Only the Revenant skin grants a second life. Regular skins, which have non-negative
      // indices, never do.
      if (skinIndex <= -1)
      {
        if (spikes[skinIndex + leftSpikes].GetComponent<SpikeSwipeScript>().type == SpikeType.Revenant)
          GameDataManager.Instance.secodLifeAvailable = true;
        else
          GameDataManager.Instance.secodLifeAvailable = false;
      }
      else
        GameDataManager.Instance.secodLifeAvailable = false;

      // The chosen skin's own AudioSource clip, which CreateSpikes assigned, becomes the
      // background track.
      AudioSource backgroundAudio = GameObject.FindGameObjectWithTag("BackgroundHelper").GetComponent<AudioSource>();
      backgroundAudio.clip = spikes[skinIndex + leftSpikes].GetComponent<AudioSource>().clip;
      backgroundAudio.Play();

      GameDataManager.Instance.startSkinIndex = skinIndex;
      if (GameStartEvent != null)
        GameStartEvent();
    }
  }

  /// <summary>
  /// For a regular skin it spends skulls at once and returns whether the spend worked, opening the
  /// shop if it did not. For a special type it only starts the IAP flow and returns true before the
  /// purchase result is known. Any other type returns false.
  /// </summary>
  public bool NewSpikeUnlocked(SpikeType type)
  {
    switch (type)
    {
      case SpikeType.Regular:
        // On success only the SpikesUnlocked pref is incremented. Cached spikesOpen is unchanged
        // until ResetSpikes runs, so the Unlock trigger below still targets the skin that was just
        // bought.
        if (skullCounter.MakePurchase(spikeArray[spikesOpen].price, true))
        {
          int skinsOpen = ExtendedPlayerPrefs.GetInt("SpikesUnlocked", 1);
          skinsOpen++;
          ExtendedPlayerPrefs.SetInt("SpikesUnlocked", skinsOpen);
          spikes[spikesOpen + leftSpikes].GetComponentInChildren<Animator>().SetTrigger("Unlock");

          // Turns the price sign edge-on to hide it.
          normalSkinSign.transform.DORotate(new Vector3(90, 0, 0), 0.25f).SetEase(Ease.Linear);

          GetComponent<AudioSource>().Play();
          MyPrefsBackup.Backup();
          return true;
        }
        else
        {
          ShowShop();
          return false;
        }

      case SpikeType.Doubler:
        BuyCoinDoubler();
        break;
      case SpikeType.RemoveAds:
        BuyRemoveAds();
        break;
      case SpikeType.Revenant:
        BuyRevenant();
        break;
      case SpikeType.ImRich:
        BuyImRich();
        break;
      default:
        return false;
    }

    return true;
  }

  #region INTERNAL SPIKE UNLOCK/BUY/LOCK METHODS

  /// <summary>
  /// ResetSpikes must run before ResetCanvas, because ResetCanvas reads the spikesOpen value that
  /// ResetSpikes reloads.
  /// </summary>
  public void SpikeUnlockNow()
  {
    ResetSpikes();
    ResetCanvas();
  }

  /// <summary>
  /// Returns owned skins in the same order that StartGameWithRandomSpike uses: special spikes from
  /// the last array entry to the first, then the open regular skins.
  /// </summary>
  private List<SpikeSkins> GetUnlockedSpikes()
  {
    List<SpikeSkins> unlockedSpikes = new List<SpikeSkins>();

    for (int i = specialSpikes.Length - 1; i >= 0; i--)
    {
      if ((specialSpikes[i].type == SpikeType.Doubler && coinDoubler) ||
        specialSpikes[i].type == SpikeType.RemoveAds && adsRemoved ||
        specialSpikes[i].type == SpikeType.Revenant && revenant ||
        specialSpikes[i].type == SpikeType.ImRich && imRich)
      {
        SpikeSkins skin;
        skin.spikeHeadSprite = specialSpikes[i].spikeHeadSprite;
        unlockedSpikes.Add(skin);
      }
    }

    for (int i = 0; i < spikesOpen; i++)
    {
      SpikeSkins skin;
      skin.spikeHeadSprite = spikeArray[i].spikeHeadSprite;
      unlockedSpikes.Add(skin);
    }

    if (allSpikesUnlocked)
    {
      SpikeSkins skin;
      skin.spikeHeadSprite = spikeArray[spikesOpen].spikeHeadSprite;
      unlockedSpikes.Add(skin);
    }

    return unlockedSpikes;
  }
  #endregion


  /// <summary>
  /// Opens the carousel on the next locked skin when the player can already afford it. Otherwise it
  /// opens on the stored last used skin, which may be negative for a special or random spike.
  /// </summary>
  public int GetLastUsedSkinIndex()
  {
    // The first condition keeps spikeArray[spikesOpen] inside the buyable range.
    if (spikesOpen <= spikeArray.Length - 2 && (!allSpikesUnlocked) && spikeArray[spikesOpen].price <= skullCounter.GetSkullAmount())
      return spikesOpen;

    return PlayerPrefs.GetInt("LastUsedSkinIndex", 0);
  }

  private void RemoveSpecialSign()
  {
    GameObject.FindGameObjectWithTag("SpecialSkinSign").transform.DORotate(new Vector3(90, 0, 0), 0.25f).SetEase(Ease.Linear);
  }

  /// <summary>
  /// Instantiates every spike, left to right, at steps of distanceBetweenSkins, and fills in each
  /// one's sprites, skin index, name, lock state and sound.
  /// </summary>
  void CreateSpikes()
  {

    // The starting offset puts this spike at x = 0. For example, with a spacing of 300, leftSpikes
    // 5 and a last used index of 2, spikes[0] starts at -2100 and spikes[7] sits at 0.
    int spikeNo = leftSpikes + GetLastUsedSkinIndex();

    float xPosition = spikeNo * distanceBetweenSkins * -1;

    spikes.Add((GameObject)Instantiate(spikePrefab, new Vector3(xPosition, selectionHeight, 0), Quaternion.Euler(Vector3.zero)));

    spikes[0].transform.FindChild("SpikeHeadSprite").GetComponent<SpriteRenderer>().sprite = spikeArray[0].spikeHeadSprite;
    spikes[0].transform.FindChild("LockedIcon").GetComponent<SpriteRenderer>().sprite = spikeArray[0].lockSprite;
    spikes[0].GetComponent<SpikeSwipeScript>().skinIndex = -leftSpikes;
    spikes[0].GetComponent<SpikeSwipeScript>().skinName = "RANDOM";

    if (spikesOpen > 7)
      spikes[0].GetComponent<SpikeSwipeScript>().showGo = false;
    else
      spikes[0].GetComponent<SpikeSwipeScript>().showGo = true;

    spikes[0].transform.SetParent(transform);

    xPosition += distanceBetweenSkins;

    // Fills the random spike's sprite list. It must run after the flags and spikesOpen are loaded.
    spikes[0].GetComponent<SpikeSwipeScript>().RandomizeSelection(GetUnlockedSpikes());

    for (int i = 0; i < specialSpikes.Length; i++)
    {
      spikes.Add((GameObject)Instantiate(spikePrefab, new Vector3(xPosition, selectionHeight, 0), Quaternion.Euler(Vector3.zero)));

      // Slot i + 1 takes specialSpikes[Length - (i + 1)], which reverses the array. Its skin index
      // -(Length - i) runs from -Length up to -1.
      spikes[i + 1].transform.FindChild("SpikeHeadSprite").GetComponent<SpriteRenderer>().sprite = specialSpikes[specialSpikes.Length - (i + 1)].spikeHeadSprite;
      spikes[i + 1].transform.FindChild("LockedIcon").GetComponent<SpriteRenderer>().sprite = specialSpikes[specialSpikes.Length - (i + 1)].lockSprite;
      SpikeSwipeScript swipeScript = spikes[i + 1].GetComponent<SpikeSwipeScript>();
      swipeScript.skinIndex = (specialSpikes.Length - i) * -1;
      swipeScript.bonusValue = specialSpikes[specialSpikes.Length - (i + 1)].bonus;
      swipeScript.skinName = specialSpikes[specialSpikes.Length - (i + 1)].ballName;

      spikes[i + 1].transform.SetParent(transform);

      if (!IsSpecialSpikeUnlocked(specialSpikes[specialSpikes.Length - (i + 1)].type))
        swipeScript.isLocked = true;
      else
        swipeScript.isLocked = false;


      spikes[i + 1].GetComponent<AudioSource>().clip = specialSpikes[specialSpikes.Length - (i + 1)].spikeSound;
      spikes[i + 1].GetComponent<SpikeSwipeScript>().SetSpikeTypeAndPrice(specialSpikes[specialSpikes.Length - (i + 1)]);

      xPosition += distanceBetweenSkins;
    }

    // Here the list index equals the loop variable, because exactly leftSpikes objects were added
    // before this loop.
    for (int i = leftSpikes; i < spikeArray.Length + leftSpikes; i++)
    {
      spikes.Add((GameObject)Instantiate(spikePrefab, new Vector3(xPosition, selectionHeight, 0), Quaternion.Euler(Vector3.zero)));

      spikes[i].transform.FindChild("SpikeHeadSprite").GetComponent<SpriteRenderer>().sprite = spikeArray[i - leftSpikes].spikeHeadSprite;
      spikes[i].transform.FindChild("LockedIcon").GetComponent<SpriteRenderer>().sprite = spikeArray[i - leftSpikes].lockSprite;
      SpikeSwipeScript swipeScript = spikes[i].GetComponent<SpikeSwipeScript>();
      swipeScript.skinIndex = i - leftSpikes;
      swipeScript.skinName = spikeArray[i - leftSpikes].ballName;

      if (allSpikesUnlocked)
        swipeScript.isLocked = false;
      else if (i >= spikesOpen + leftSpikes)
        swipeScript.isLocked = true;
      else
        swipeScript.isLocked = false;

      spikes[i].transform.SetParent(transform);

      spikes[i].GetComponent<AudioSource>().clip = spikeArray[i - leftSpikes].spikeSound;

      xPosition += distanceBetweenSkins;
    }

    // The rightmost spike, which shows the last spikeArray entry, is marked ComingSoon with no
    // price.
    spikes[spikes.Count - 1].GetComponent<SpikeSwipeScript>().SetSpikeTypeAndPrice(SpikeType.ComingSoon, string.Empty);
    HandleSwipeLabel();
  }
  //Have we bought some of the special skins?
  private bool IsSpecialSpikeUnlocked(SpikeSelectionScript.SpikeType type)
  {
    switch (type)
    {
      case SpikeType.Doubler:
        return coinDoubler;
      case SpikeType.RemoveAds:
        return adsRemoved;
      case SpikeType.Revenant:
        return revenant;
      case SpikeType.ImRich:
        return imRich;
      default:
        return false;
    }
  }
  /// <summary>
  /// Drives dragging, release snapping, the snap animation and the angle of the price sign every
  /// frame. Input is read with mouse-button calls, and positions are converted to world x through
  /// the main camera.
  /// </summary>
  private void Update()
  {

    if (enabledNow)
    {
      //Touching activation
      if (enableTouch && Input.GetMouseButtonDown(0))
      {
        touching = true;
        // The world x of the press. Later frames move the row by the change from this value.
        xPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;

        startTouchXPosition = xPosition;
        startTouchTime = Time.frameCount;
        //Our skin is flying with the finger, so we don't lerp the position
        lerpTime = 1;
      }
      //Skins are flying on the X axis
      if (touching)
      {
        // The drag range for spikes[0] is from 0, where the random spike is centred, to -spacing ×
        // (spikesOpen + leftSpikes), where the next locked skin is centred. When everything is
        // unlocked the range goes one slot further, to the last spike.
        float moveX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x - xPosition;
        int leftOpenCounter = 0;
        if (allSpikesUnlocked)
        {
          leftOpenCounter += 1;
        }
        //We are moving skins on the X axis
        if ((moveX < 0 && spikes[0].transform.position.x >= -(distanceBetweenSkins * (spikesOpen + leftSpikes + leftOpenCounter)))
         || (moveX > 0 && spikes[0].transform.position.x <= 0))
        {

          // Only spikes[0] is moved, and the position is then clamped to the drag range before the
          // other spikes follow it.
          spikes[0].transform.position = new Vector3(spikes[0].transform.position.x + moveX, spikes[0].transform.position.y, spikes[0].transform.position.z);

          if (spikes[0].transform.position.x < -(distanceBetweenSkins * (spikesOpen + leftSpikes + leftOpenCounter)))
            spikes[0].transform.position = new Vector3(-(distanceBetweenSkins * (spikesOpen + leftSpikes + leftOpenCounter)), spikes[0].transform.position.y, spikes[0].transform.position.z);
          else if (spikes[0].transform.position.x > 0)
            spikes[0].transform.position = new Vector3(0, spikes[0].transform.position.y, spikes[0].transform.position.z);

          UpdateSpikeArrayPosition();
        }

        xPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
      }

      //Untouch!
      if (Input.GetMouseButtonUp(0) && touching)
      {
        // A long hold of more than 15 frames, or a move within 10 units, snaps to the nearest
        // skin. A rightward move snaps one skin toward the random end, or three skins when it is
        // longer than 300 units. A leftward move snaps one skin the other way, or three skins when
        // it is longer than 300 units.
        touching = false;
        endTouchXPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
        endTouchTime = Time.frameCount;


        //First let's calculate the sensitivity factor - longer time of moving to side lowers velocity and makes the swipe more accurate
        if (((endTouchTime - startTouchTime) > 15) || (startTouchXPosition >= endTouchXPosition - 10 && startTouchXPosition <= endTouchXPosition + 10))//very slow move of the skins
        {
          lastAnchoredPosition = spikes[0].transform.position;
          positionToLerp = new Vector3(GetClosestX(lastAnchoredPosition.x), lastAnchoredPosition.y, lastAnchoredPosition.z);
          lerpTime = 0;
        }
        else if (startTouchXPosition < endTouchXPosition)
        {

          if (startTouchXPosition >= endTouchXPosition - 300)
          {
            lastAnchoredPosition = spikes[0].transform.position;
            positionToLerp = new Vector3(GetClosestXLow(lastAnchoredPosition.x), lastAnchoredPosition.y, lastAnchoredPosition.z);
            lerpTime = 0;
          }
          else if (startTouchXPosition < endTouchXPosition - 300)
          {
            lastAnchoredPosition = spikes[0].transform.position;
            positionToLerp = new Vector3(GetFirstX(lastAnchoredPosition.x), lastAnchoredPosition.y, lastAnchoredPosition.z);
            lerpTime = 0;
          }
          else
          {
            lastAnchoredPosition = spikes[0].transform.position;
            positionToLerp = new Vector3(GetClosestXLow(lastAnchoredPosition.x), lastAnchoredPosition.y, lastAnchoredPosition.z);
            lerpTime = 0;
          }
        }
        else if (startTouchXPosition <= endTouchXPosition + 300)
        {
          lastAnchoredPosition = spikes[0].transform.position;
          positionToLerp = new Vector3(GetClosestXHigh(lastAnchoredPosition.x), lastAnchoredPosition.y, lastAnchoredPosition.z);
          lerpTime = 0;
        }
        else if (startTouchXPosition > endTouchXPosition + 300)
        {
          lastAnchoredPosition = spikes[0].transform.position;
          positionToLerp = new Vector3(GetLastX(lastAnchoredPosition.x), lastAnchoredPosition.y, lastAnchoredPosition.z);
          lerpTime = 0;
        }
        else
        {
          lastAnchoredPosition = spikes[0].transform.position;
          positionToLerp = new Vector3(GetClosestX(lastAnchoredPosition.x), lastAnchoredPosition.y, lastAnchoredPosition.z);
          lerpTime = 0;
        }
      }
      // lerpAmount 0.1 finishes a snap in 10 frames. GetFirstX and GetLastX set it to 0.05, 20
      // frames.
      if (lerpTime < 1)
      {
        // A new press sets lerpTime to 1, which cancels any snap still in progress.
        lerpTime += lerpAmount;
        if (!touching)
        {
          spikes[0].transform.position = Vector3.Lerp(lastAnchoredPosition, positionToLerp, lerpTime);
          UpdateSpikeArrayPosition();

        }
      }
      // The sign angle follows how far the next locked skin is from the centre. With a spacing of
      // 300, a skin 75 units away gives 45 degrees, and 150 units or more gives 90 degrees, which
      // is edge-on and hidden.
      if (!allSpikesUnlocked)
      {
        float xPos = spikes[spikesOpen + leftSpikes].transform.position.x;
        if (xPos < 0)
          xPos *= -1;
        if (xPos < distanceBetweenSkins / 2)
          normalSkinSign.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(90 * (xPos / (distanceBetweenSkins / 2)), 0, 0));
        else
          normalSkinSign.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(90, 0, 0));
      }
      else
        normalSkinSign.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(90, 0, 0));
    }
  }

  /// <summary>
  /// Uses the skin-index convention, so the list index is this value plus leftSpikes.
  /// </summary>
  int currentSelectedSkinIndex;
  public void SetCurrentSelectedSkin(int skinIndex)
  {
    currentSelectedSkinIndex = skinIndex;
  }

  public void PlayPressed()
  {
    spikes[currentSelectedSkinIndex + leftSpikes].GetComponent<SpikeSwipeScript>().SpikeClicked();
  }

  /// <summary>
  /// Reacts only while one of the signs is nearly facing the camera, at 5 degrees or less.
  /// </summary>
  public void SignPressed()
  {
    if((specialSign.transform.rotation.eulerAngles.x <= 5) || (normalSkinSign.transform.rotation.eulerAngles.x <= 5))
      spikes[currentSelectedSkinIndex + leftSpikes].GetComponent<SpikeSwipeScript>().SpikeClicked();
  }

  #region SNAP POSITIONS
  //Find the closest X position when swiping left
  private float GetClosestXHigh(float xCord)
  {
    // GetClosestXHigh. The int cast truncates toward zero, and one spacing is then subtracted,
    // which moves one skin away from the random end. For example, with a spacing of 300, x = -750
    // gives -600 - 300 = -900. The result is clamped so it cannot pass the next locked skin.
    lerpAmount = 0.1f;
    float tmpX = xCord / distanceBetweenSkins;
    float retValue = ((int)tmpX) * distanceBetweenSkins - distanceBetweenSkins;

    if (retValue < ((spikesOpen + leftSpikes) * -1) * distanceBetweenSkins)
      retValue = ((spikesOpen + leftSpikes) * -1) * distanceBetweenSkins;

    return retValue;
  }

  //Find the closest X position when swiping right
  private float GetClosestX(float xCord)
  {
    // GetClosestX. It picks the nearer of the two multiples around x, and a tie goes to the more
    // negative one. For example, with a spacing of 300, x = -700 gives -600, and x = -750 gives
    // -900.
    lerpAmount = 0.1f;
    float tmpX = xCord / distanceBetweenSkins;
    float retValue = ((int)tmpX) * distanceBetweenSkins - distanceBetweenSkins;
    float retValue2 = ((int)(tmpX)) * distanceBetweenSkins;

    if ((xCord - retValue) > (retValue2 - xCord))
      return retValue2;

    return retValue;
  }

  private float GetClosestXLow(float xCord)
  {
    // GetClosestXLow. For negative x, truncation rounds toward zero, which moves one skin toward
    // the random end. For example, -750 becomes -600. The result is capped at 0.
    lerpAmount = 0.1f;
    float tmpX = xCord / distanceBetweenSkins;
    float retValue = ((int)tmpX) * distanceBetweenSkins;

    if (retValue > 0)
      retValue = 0;

    return retValue;
  }

  private float GetFirstX(float xCord)
  {
    // GetFirstX. It starts from the low snap and moves two more spacings toward zero. For example,
    // with a spacing of 300, -1350 becomes -1200 and then -600. It stops at 0.
    float tmp = GetClosestXLow(xCord);
    if (tmp < 0)
      tmp *= -1;
    float retValue = (2 * distanceBetweenSkins) - tmp;

    if (retValue > 0)
      retValue = 0;

    // The divisor comes to 2 whatever the distance, so a long jump takes twice the frames of a
    // near snap.
    lerpAmount = 0.1f / ((((((-2 * distanceBetweenSkins) - (tmp)) * -1) - (tmp)) / distanceBetweenSkins));

    return retValue;
  }

  private float GetLastX(float xCord)
  {
    // GetLastX. It starts from the high snap and moves two more spacings away from zero. For
    // example, with a spacing of 300, -750 becomes -900 and then -1500. The result is then clamped
    // to the next locked skin. The lerpAmount set inside GetClosestXHigh is overwritten below.
    float tmp = GetClosestXHigh(xCord);
    if (tmp < 0)
      tmp *= -1;
    float retValue = (-2 * distanceBetweenSkins) - tmp;

    if (retValue < ((spikesOpen + leftSpikes) * -1) * distanceBetweenSkins)
      retValue = ((spikesOpen + leftSpikes) * -1) * distanceBetweenSkins;

    lerpAmount = 0.1f / ((((((-2 * distanceBetweenSkins) - (tmp)) * -1) - (tmp)) / distanceBetweenSkins));

    return retValue;
  }

  #endregion

  /// <summary>
  /// Places spike i at spikes[0].x plus i spacings. Each spike's z is set to its distance from the
  /// centre, so off-centre spikes are pushed back in depth.
  /// </summary>
  void UpdateSpikeArrayPosition()
  {
    for (int i = 0; i < spikes.Count; i++)
    {
      spikes[i].transform.position = new Vector3(spikes[0].transform.position.x + (distanceBetweenSkins * i), spikes[i].transform.position.y, spikes[i].transform.position.z);

      float posZ = spikes[i].transform.position.x;
      if (posZ < 0)
        posZ *= -1;
      spikes[i].transform.position = new Vector3(spikes[i].transform.position.x, spikes[i].transform.position.y, posZ);

      if (spikes[i].transform.position.z < 0)
        spikes[i].transform.position = new Vector3(spikes[i].transform.position.x, spikes[i].transform.position.y, 0);
    }
  }

  /// <summary>
  /// Tells Cockpit the app may leave for an external action, and then starts the purchase only when
  /// online. The callback routes to RemoveAdsBought or PurchaceFailed. BuyCoinDoubler, BuyRevenant
  /// and BuyImRich do the same for their own products.
  /// </summary>
  void BuyRemoveAds()
  {
    Cockpit.WillLeaveForActions();
    if (Utils.IsOnline)
    {
      ShowPleaseWait();
      IAP.Purchase(IAPProductEnum.RemoveAds, (success) =>
      {
        if (success) RemoveAdsBought();
        else PurchaceFailed();
      });
    }
    else
    {
      // When offline it still calls PurchaceFailed, which clears the bought state on the special
      // spikes.
      Cockpit.ShowNoConnectivityDialog(null);
      PurchaceFailed();
    }
  }

  void BuyCoinDoubler()
  {
    Cockpit.WillLeaveForActions();
    if (Utils.IsOnline)
    {
      ShowPleaseWait();
      IAP.Purchase(IAPProductEnum.DiamondDoubler, (success) =>
      {
        if (success) DoublerBought();
        else PurchaceFailed();
      });
    }
    else
    {
      Cockpit.ShowNoConnectivityDialog(null);
      PurchaceFailed();
    }
  }

  void BuyRevenant()
  {
    Cockpit.WillLeaveForActions();
    if (Utils.IsOnline)
    {
      ShowPleaseWait();
      IAP.Purchase(IAPProductEnum.Revenant, (success) =>
      {
        if (success) RevenantBought();
        else PurchaceFailed();
      });
    }
    else
    {
      Cockpit.ShowNoConnectivityDialog(null);
      PurchaceFailed();
    }
  }

  void BuyImRich()
  {
    Cockpit.WillLeaveForActions();
    if (Utils.IsOnline)
    {
      ShowPleaseWait();
      IAP.Purchase(IAPProductEnum.ImRich, (success) =>
      {
        if (success) ImRichBought();
        else PurchaceFailed();
      });
    }
    else
    {
      Cockpit.ShowNoConnectivityDialog(null);
      PurchaceFailed();
    }
  }
}
