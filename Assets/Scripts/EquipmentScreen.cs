/*
 * Thin host for an EquipmentBase: Awake hands it the session player, draws the hero portrait and
 * subscribes its SyncBackpackSlots to backpack resizes, OnDestroy removes that subscription, Start
 * runs its ManualStart, and the page methods forward directly to it.
 */
using UnityEngine;

public class EquipmentScreen : MonoBehaviour
{
	public EquipmentBase equipmentScreenBase;
	SessionPlayer currentPlayer;

	void Awake()
	{
		currentPlayer = Session.GetPlayer();
		equipmentScreenBase.currentPlayer = currentPlayer;
		
		ArtifactItemSlots.onBackpackResize += equipmentScreenBase.SyncBackpackSlots;
		
		
		if (heroTexture != null)
			VersusImages.SetSingleTexture(heroTexture, currentPlayer.HeroMonster, heroTexture.gameObject, VersusImageKind.Small);
	}

	void OnDestroy()
	{
		ArtifactItemSlots.onBackpackResize -= equipmentScreenBase.SyncBackpackSlots;
	}
	
	void Start()
	{
		equipmentScreenBase.ManualStart();
	}
	
	public void PrevBackpackPage()
	{
		equipmentScreenBase.PrevBackpackPage();
	}
	
	public void NextBackpackPage()
	{
		equipmentScreenBase.NextBackpackPage();
	}
	
	public UITexture heroTexture;
}
