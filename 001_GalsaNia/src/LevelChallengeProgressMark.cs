/*
 * One level mark on the challenge bar: a reached level shows a check mark and no text, any other
 * shows its number.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelChallengeProgressMark : MonoBehaviour
{
	public GameObject CheckMark;

	public Text LevelLabel;

	public void SetLevel(int level, bool setCheckmark)
	{
		this.CheckMark.SetActive(setCheckmark);
		this.LevelLabel.text = ((!setCheckmark) ? level.ToString() : string.Empty);
		base.gameObject.transform.localPosition = new Vector3(base.gameObject.transform.localPosition.x, 0f, 0f);
	}
}
