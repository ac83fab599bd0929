/*
 * Shows a count as "<n>x" (3 becomes "3x") and hides its own object for zero or negative counts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class AmountLabel : MonoBehaviour
    {
	    public Text Label;

	    public void SetAmount(int value)
	    {
		    if (value > 0)
		    {
			    gameObject.SetActive(true);
			    if (Label != null)
			    {
				    Label.text = value + "x";
			    }
			}
		    else
		    {
			    gameObject.SetActive(false);
		    }
	    }
    }
}
