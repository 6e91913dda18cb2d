/*
 * Shows or hides the placement panel; passing true hides it.
 */
using UnityEngine;

public class ActiveDeactiveBattleStarted : MonoBehaviour
{
    // The unit placement panel.
    public GameObject BattlePanel;

    public void HideBattlePanel(bool hide)
    {
        BattlePanel.SetActive(!hide);
    }
}
