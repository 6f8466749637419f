/*
 * Describes one plane part sold in the shop, configured in the inspector with its slot type,
 * sprites, price kind and stat coefficients. Ownership is kept in PlayerPrefs under a key built
 * from titleId. The equipped part of each type is kept in PlayerInfo under the type's name, so
 * equipping replaces the previous part in that slot. Crop measures the transparent margins of a
 * texture.
 */
using UnityEngine;

public class ShopItemDescription : MonoBehaviour
{
	[Tooltip("ID строки из локализации. Если не указано, будет такое же, как имя объекта")]
	public string titleLocalizatorId;

	string m_TitleId = null;
	public string titleId
	{
		get
		{
			// Computed once and cached, so later changes to the field or the object name are not
			// picked up. Any '~' is stripped, so 'Wing~' and 'Wing' share a key.
			if (m_TitleId == null)
			{
				if (titleLocalizatorId == null || titleLocalizatorId == string.Empty)
				{
					m_TitleId = gameObject.name.Replace("~", string.Empty);
				} else
				{
					m_TitleId = titleLocalizatorId.Replace("~", string.Empty);
				}
			}

			return m_TitleId;
		}
	}

	[Tooltip("Тип детали")]
	public PlanePartType type;
	[Tooltip("Изображения детали (первое в списке - 100% здоровья, и далее по уменьшению)")]
	public Sprite[] sprites;
	public Sprite shopIcon;
	[Tooltip("За что можно купить деталь?")]
	public PlanePartPriceType priceType;
	[Tooltip("Цена в указанных выше единицах измерения (для рекламы может быть любая)")]
	public float priceValue;

	[Tooltip("Если больше нуля, то у самолета будет такое здоровье. Только для body")]
	public float health;
	[Tooltip("Если больше нуля, то у самолета будет такая скорость (коэффициент). Только для engine")]
	public float speedCoeffitient;
	[Tooltip("Если больше нуля, то у самолета будет такая угловая скорость (коэффициент). Только для tail")]
	public float angSpeedCoeffitient;
	[Tooltip("Если больше нуля, то у самолета будет такой коэффициент патронов. Только для wings")]
	public float ammoCoeffitient;
	[Tooltip("Если больше нуля, то у самолета будет такая скорость стрельбы. Только для EngineCover")]
	public float shootSpeedCoeffitient;

	//Для случаев с сегментированным спрайтом
	public Sprite propellerWorking;
	public Sprite propellerStopped;
	public Sprite pilotSprite;

	//id кабины. Только для Cabin
	public string cabinId;
	public int openAtLevel;

	public enum PlanePartPriceType
	{
		Coins,
		RealMoney,
		VideoAd,
		Experience,
		NotSell
	}

	public enum PlanePartType
	{
		Body,
		Tail,
		Wings,
		Engine,
		EngineCover,
		Cabin
	}

	public bool IsBuyed()
	{
		 // Any non-zero stored value counts as bought; Buy always writes 1.
		 return PlayerPrefs.GetInt("ShopItemDescription_" + titleId, 0) != 0;
	}

	public void Buy()
	{
		PlayerPrefs.SetInt("ShopItemDescription_" + titleId, 1);
	}

	public bool IsEquipped()
	{
		return PlayerInfo.GetString(type.ToString(), string.Empty) == titleId;
	}

	public void Equip()
	{
		PlayerInfo.Set(type.ToString(), titleId);
	}

	public Sprite GetMainSprite()
	{
		if (sprites.Length > 0)
		{
			return sprites[0];
		}

		return null;
	}

	public Sprite GetCroppedSprite()
	{
		// Falls back to the first sprite and stores it in shopIcon, so later calls skip the check.
		// With no sprites and no icon, returns null.
		if (shopIcon == null && sprites.Length > 0)
		{
			shopIcon = sprites[0];
		}

		return shopIcon;
	}

	/// <summary>
	/// Reads pixels through GetPixel, so the texture must be readable.
	/// </summary>
	public Rect Crop(Texture2D bmp)
	{
		int w = bmp.width;
		int h = bmp.height;

		System.Func<int, bool> emptyRow = (row) =>
		{
			for (int i = 0; i < w; ++i)
			{
				if (bmp.GetPixel (i, row).a != 0)
					return false;
			}
			return true;
		};

		System.Func<int, bool> emptyColumn = (col) =>
		{
			for (int i = 0; i < h; ++i)
			{
				if (bmp.GetPixel (col, i).a != 0)
					return false;
			}
			return true;
		};

		int top = 0;
		for (int i = 0; i < h; ++i)
		{
			// Each edge stops at the last fully transparent line of its leading run. With rows 0-2
			// transparent and row 3 not, top is 2; with rows 8 and 9 transparent in a height of
			// 10, bottom is 8 and height is 6.
			if (emptyRow (i))
				top = i;
			else
				break;
		}

		int bottom = h;
		for (int i = h-1; i >= 0; --i)
		{
			if (emptyRow (i))
				bottom = i;
			else
				break;
		}

		int left = 0;
		int right = w;
		for (int i = 0; i < w; ++i)
		{
			if (emptyColumn (i))
				left = i;
			else
				break;
		}
		for (int i = w-1; i >= 0; --i)
		{
			if (emptyColumn (i))
				right = i;
			else
				break;
		}

		int width = right - left;
		int height = bottom - top;


		return new Rect (left, top, width, height);
	}
}
