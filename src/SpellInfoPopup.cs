/*
 * Fills the spell tooltip with name and level, description and cooldown text, and shows one action
 * point icon per point of cost.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SpellInfoPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI SpellName;
    [SerializeField] private TextMeshProUGUI SpellDescription;
    [SerializeField] private TextMeshProUGUI CooldownValue;

    [SerializeField]
    private List<GameObject> ActionPointsList = new List<GameObject>();

    private int ActionPointsAmount;

    public void DisplaySpellInfo(string spellName, string spellDescription, string cooldownValue,
        int actionPointsAmount, int spellLvl)
    {
        SpellName.text = $"{spellName} Lv {spellLvl}";
        SpellDescription.text = spellDescription;
        CooldownValue.text = cooldownValue;
        ActionPointsAmount = actionPointsAmount;
        // Icons whose index is below the cost are shown and the rest hidden; for example, a cost
        // of 2 with four icons shows the first two, and any cost above the icon count shows them
        // all.
        for (int i = 0; i < ActionPointsList.Count; i++)
        {
            ActionPointsList[i].gameObject.SetActive(i < ActionPointsAmount);
        }
    }
}
