/*
 * Gun skin data for the spinning gun mode: display and unlock-condition keys, fire rate, gun data,
 * sprite and rarity. Applying the skin only sets the renderer's sprite.
 */
using UnityEngine;

using TORDATRA.TelbetorStarterKit;



[CreateAssetMenu(fileName = "Skin", menuName = "SG/Skin", order = 1)]
public class SGSkinData : SkinData , IRarityClassifiable
{
	public enum SuperSpecialKnifeType
	{
		NONE,
		GUN
	}

	public LocalizationKey	unlockConditionKey	= LocalizationKey.CSTE_239;

	public LocalizationKey displayNameKey;
	public float			fireRate;
	public GunData			gunData;
	public Sprite			sprite;
	public SkinRarity		Rarity;
	public string[]			unlockConditionArguments;
	public SuperSpecialKnifeType specialKnifeType = SuperSpecialKnifeType.NONE;

	public override void Apply(Renderer renderer)
	{
		SpriteRenderer spriteRenderer = renderer as SpriteRenderer;

		// The renderer must be a SpriteRenderer; no other field is applied here.
		spriteRenderer.sprite = sprite;
	}

    public SkinRarity GetRarity()
    {
        return Rarity;
    }
}
