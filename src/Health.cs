/*
 * Holds a networked health value and maximum for a character and shows them on a health bar
 * created under the canvas tagged MyUICanvas. Changes to either value re-run HealthChanged on each
 * client through OnChangedRender. Damage and heal RPCs from any peer run on the state authority,
 * which clamps health between 0 and the maximum. The state authority's bar sits on the left and
 * other characters' bars on the right.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Fusion;

public class Health : NetworkBehaviour
{
    /// <summary>
    /// This is a plain field, not a networked one, so only the state authority's copy is set by
    /// OnAttackRpc.
    /// </summary>
    bool isDead = false;
    [SerializeField] PlayerManager playerManager;

    [Networked]
    [OnChangedRender(nameof(HealthChanged))]
    [UnitySerializeField] int Networked_hp { get; set; } = 1;

    [Networked]
    [OnChangedRender(nameof(HealthChanged))]
    [UnitySerializeField] int Networked_maxHp { get; set; } = 1;

    Slider HealthSlider;

    public GameObject HealthUI;
    public TextMeshProUGUI Hp;

    [SerializeField] UIPopOpEffect DamagePopUp;

    void Start(){
        DamagePopUp = GameObject.FindWithTag("DamagePopUp").GetComponent<UIPopOpEffect>();

        Networked_hp = Networked_maxHp;

        // The bar is instantiated under the canvas's parent, then reparented to the canvas with
        // worldPositionStays false so it keeps its local layout.
        HealthUI = Instantiate(HealthUI, Vector3.zero, Quaternion.identity, GameObject.FindWithTag("MyUICanvas").transform.parent);

        HealthUI.transform.SetParent(GameObject.FindWithTag("MyUICanvas").transform, false);
        HealthUI.transform.localScale = Vector3.one;

        HealthSlider = HealthUI.GetComponent<Slider>();
        Hp = HealthUI.GetComponentInChildren<TextMeshProUGUI>();

        HealthChanged();

        if(!HasStateAuthority){
            Enemy();
        } else {
            Player();
        }
    }

    void Player(){
        var rect = HealthUI.GetComponent<RectTransform>();

        rect.localPosition = new Vector3(-280f,190f,0f);
    }

    void Enemy(){
        var rect = HealthUI.GetComponent<RectTransform>();

        rect.localPosition = new Vector3(280f,190f,0f);
    }

    void HealthChanged()
    {
        HealthSlider.maxValue = Networked_maxHp;
        Hp.text = Networked_hp + "/" + Networked_maxHp;
        HealthSlider.value = Networked_hp;
    }

    // For Debugging
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            OnAttackRpc(5);
        }
        if(Input.GetKeyDown(KeyCode.L))
        {
            OnHealRpc(5);
        }
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void OnAttackRpc(int damage)
    {
        if(isDead || damage < 0){
            return;
        }
        Networked_hp -= damage;

        if(Networked_hp <= 0)
        {
            Networked_hp = 0;
            isDead = true;
        }
        DamagePopUp.PopUp(damage.ToString(), this.transform);
        
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void OnHealRpc(int heal)
    {
        if(isDead || heal < 0){
            return;
        }

        Networked_hp += heal;

        if(Networked_hp > Networked_maxHp){
            Networked_hp = Networked_maxHp;
        }
        DamagePopUp.PopUp(heal.ToString(), this.transform);
    }

    /// <summary>
    /// A positive change raises current health by the same amount: max 10 and hp 3 with +5 gives
    /// max 15 and hp 8. A change of -4 from max 10 and hp 10 gives max 6, and hp is capped at 6.
    /// </summary>
    public void ChangeMaxHp(int changeVal){
        Networked_maxHp += changeVal;
        if(changeVal > 0){
            Networked_hp += changeVal;
        }

        if(Networked_maxHp < 1){
            Networked_maxHp = 1;
        }

        if(Networked_hp < 1){
            Networked_hp = 1;
        }

        HealthSlider.maxValue = Networked_maxHp;

        if(Networked_maxHp < Networked_hp){
                Networked_hp = Networked_maxHp;
        }
    }
}
