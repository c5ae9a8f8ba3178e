/// <summary>
/// Outcomes of login and account actions, with LoginSuccess at 0.
/// </summary>
public enum KiiState
{
	LoginSuccess ,
	Logining,
	LoginFailure,
	AccountExistError,
	AccountPwdError,
	EmailNotFound,
	EmailHasBeenUsed,
	ChangePwdError,
	DeleteMacAddressError,
	BindEmailSuccess ,
	LogOut,


}
