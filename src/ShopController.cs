/*
 * Holds only the number of promotion categories.
 */
using UnityEngine;

public class ShopController : MonoBehaviour {

	public const int CATEGORY_PROMOTION_COUNT = 3;
}
