/*
 * Holds the card components that PowerUpManager fills with spell choices.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpMenu : MonoBehaviour
{
    public List<PowerUp> PowerUpList;
}
