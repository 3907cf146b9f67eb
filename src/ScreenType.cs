/// <summary>
/// Six screen names, with underlying values 0 to 5 in the order listed.
/// </summary>
public enum ScreenType
{
    AccountLogin,
    LoginSelectScreen,
    MainMenuScreen,
    OptionsScreen,
    RegisterScreen,
    GameScreen
}
