using UnityEngine;

/// <summary>
/// Dresses the runner's head in the started skin.
/// </summary>
public class ReSkinAnimation : MonoBehaviour {

    public Sprite[] skinSprites;
    public Sprite[] specialSkinSprites;

    /// <summary>
    /// Regular skins come by index; special skin -(i + 1) is specialSkinSprites[i].
    /// </summary>
    public void LoadSkinSpriteSheet(int skinIndex) {

        Sprite sprite = skinIndex < 0 ? specialSkinSprites[-skinIndex - 1] : skinSprites[skinIndex];
        transform.FindChild("Head").GetComponent<SpriteRenderer>().sprite = sprite;
    }
}
