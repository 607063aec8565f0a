using UnityEngine;

public class PlayerController : MonoBehaviour {

	// Weapon levels that share one character sprite.
	public const int MAX_SPRITE = 10;

	public bool m_bTransportAlone = false;
	public int m_iSprite = 0;

	// There is no renderer: the sprite shown is kept and logged.
	public void SetCharacterSprite(int sprite) {
		m_iSprite = sprite;
		Debug.Log("SetCharacterSprite / " + sprite.ToString());
	}
}
