/*
 * Setup screen for a skirmish match. Each selector stores its choice under a preferences key, and
 * race changes update the left and right unit preview textures. Play starts the match from the
 * current selections and then closes the popup.
 */
using System;

public class SkirmishPopup : IngamePopup
{
	public RaceSelector myRace;
	public RaceSelector enemyRace;
	public MapSelector mapSelector;
	public DifficultyLevelSelector diffSelector;
	public NameSelector nameSelector;
	public UITexture LeftUnit;
	public UITexture RightUnit;
	private MonsterKind leftPlayerMonsterKind;
	private MonsterKind rightPlayerMonsterKind;

	protected override void ManualStart()
	{
		this.nameSelector.SetPrefsKey("PlayerName");
		this.myRace.SetPrefsKey("SelectedRace", true);
		this.enemyRace.SetPrefsKey("SelectedComputerRace", false);
		this.diffSelector.SetPrefsKey("SelectedDifficulty");
		this.mapSelector.SetPrefsKey("SelectedMap", MultiplayerKind.Skirmish);
		// The handlers ignore the race argument and read the monster back from the selector.
		this.myRace.OnChange = new Action<Race>(this.SetLeftMonsterKind);
		this.enemyRace.OnChange = new Action<Race>(this.SetRightMonsterKind);
		this.SetMonsterKinds();
	}

	private void SetLeftMonsterKind(Race race)
	{
		this.leftPlayerMonsterKind = this.myRace.GetMonster();
		// The monster kind is passed by reference, so SetTexture can replace the stored value.
		VersusImages.SetTexture(this.LeftUnit, ref this.leftPlayerMonsterKind, VersusImageKind.Small);
	}

	private void SetRightMonsterKind(Race race)
	{
		this.rightPlayerMonsterKind = this.enemyRace.GetMonster();
		VersusImages.SetTexture(this.RightUnit, ref this.rightPlayerMonsterKind, VersusImageKind.Small);
	}

	private void SetMonsterKinds()
	{
		this.leftPlayerMonsterKind = this.myRace.GetMonster();
		this.rightPlayerMonsterKind = this.enemyRace.GetMonster();
		// Sets both previews together at start; later race changes update one side each.
		VersusImages.SetTextures(this.LeftUnit, this.RightUnit, ref this.leftPlayerMonsterKind, ref this.rightPlayerMonsterKind, VersusImageKind.Small);
	}

	public void Play()
	{
		MainMenu.StartSkirmish(this.myRace.GetRace(), this.enemyRace.GetRace(), this.diffSelector.GetDifficulty(), this.mapSelector.GetMap(), this.nameSelector.GetName());
		this.Close();
	}
}
