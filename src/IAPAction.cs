/// <summary>
/// What IAP runs when the store reports a purchase as done (AddSuccessEvent) or failed (AddFailEvent).
/// </summary>
public delegate void IAPAction();
