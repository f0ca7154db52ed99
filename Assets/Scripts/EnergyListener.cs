/*
 * Shows the local hero's energy as the fill of a UISprite or XmlSprite on the same object. Start
 * registers this listener with the game GUI and passes it to the hero's health bar. updateEnergy
 * sets the fill amount, which NGUI reads as 0 to 1.
 */
using UnityEngine;

public class EnergyListener : MonoBehaviour
{
    private UISprite uiSprite;
    private XmlSprite uiSpriteXml;

    private void Awake()
    {
        uiSprite = transform.GetComponent<UISprite>();
        uiSpriteXml = transform.GetComponent<XmlSprite>();
    }

    private void Start()
    {
        if (null != The.gameLogic.gui)
        {
            The.gameLogic.gui.energyListener = this;            
        }
        setHero();
    }

    public void setHero()
    {
        // Does nothing while there is no hero. Because it is public, it can be called again later.
        if (The.Players.Local.Hero != null)
        {
            The.Players.Local.Hero.healthBar.SetEnergyListener(this);
        }
    }

    public void updateEnergy(float hpPercent)
    {
        if (uiSprite != null)
        {
            uiSprite.fillAmount = hpPercent;
        }
        if (uiSpriteXml != null)
        {
            uiSpriteXml.fillAmount = hpPercent;
        }
    }
}
