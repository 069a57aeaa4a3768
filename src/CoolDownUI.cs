/*
 * Each FixedUpdate polls the SpellHolder; while its spell is assigned but not ready, the remaining
 * cooldown shows on a slider and text, and otherwise this GameObject is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CoolDownUI : MonoBehaviour
{
    public Slider cooldownSlider;
    public TMP_Text cooldownText;
    public SpellHolder spellHolder;

    void Start()
    {
        UpdateCooldownUI();
    }

    void FixedUpdate()
    {
        UpdateCooldownUI();
    }

    public void UpdateCooldownUI()
    {
        if (!spellHolder.CheckIfSpellIsReady() && spellHolder.Spell != null)
        {
            gameObject.SetActive(true);
            cooldownSlider.maxValue = spellHolder.Spell.Cooldown;
            cooldownSlider.value = spellHolder.currentCooldown;
            cooldownText.text = spellHolder.currentCooldown.ToString();
        }
        else
        {
            // An inactive object gets no FixedUpdate, so only an outside call to UpdateCooldownUI
            // can show it again.
            gameObject.SetActive(false);
        }
    }
}
