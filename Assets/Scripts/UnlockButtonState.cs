// States of an unlock or upgrade button.
public enum UnlockButtonState
{
    None,
    Unlock,
    UnlockNoMoney,
    Upgrade,
    UpgradeNoMoney,
    MaxLevel,
    LockedReqs,
    LockedReqsAll,
}
