/// <summary>
/// What the parental gate (KidLockPanel) runs once the adult has answered: the granted or the denied
/// action.
/// </summary>
public delegate void UnlockDelegate();
