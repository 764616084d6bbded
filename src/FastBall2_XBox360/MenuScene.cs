/*
 * Runs the game's whole front end as one scene. The constructor builds every panel once and parks
 * it off screen: the press-A start screen, the main menu, options, settings, help, credits,
 * instructions, statistics, level packs and level number. Update moves through three phases in
 * order: waiting for A on any pad, waiting for the save device and loading settings, then watching
 * the active pad. Tap handlers slide one panel out and the next in, then rebuild the
 * XBoxMenuManager entries. Settings are saved as soon as they change, and leaving for the game or
 * a new theme fades to black first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Draterio.Xna.Framework;
using Draterio.Xna.Framework.Actions;
using Draterio.Xna.Framework.Menu;
using EasyStorage;
using Action = Draterio.Xna.Framework.Actions.Action;
 
namespace FastBall2_XBox360
{
    /// <summary>
    /// Every themed image name is GameState.GameData.CurrentTheme followed by a fixed suffix, so
    /// the images are chosen only once, when the scene is built. A theme change therefore shows
    /// only after the scene is rebuilt, which both SettingsBackTapped and the settings check in
    /// Update do by replacing it with a new MenuScene. Panels enter and leave only through queued
    /// actions. Most tap handlers first check whether their panel still has actions, and return if
    /// it does, so a second press cannot start a second transition over the first.
    /// </summary>
    public class MenuScene : Layer
    {

        //Necessary Members
        Sprite MyMenuLogo;
        /// <summary>
        /// Starts at x = -250, left of the visible area, and rolls in during the intro. Afterwards
        /// it spins without end. When a sub-panel opens, it moves up by half the viewport height
        /// together with the logo, and it moves back down by the same amount when the main menu
        /// returns.
        /// </summary>
        Sprite MyMenuBall;
        Sprite MyMenuBackground;

        /// <summary>
        /// A full-screen black layer. It hides what lies beneath it in Children until the intro
        /// fades it out. To fade to black again, a handler moves it to the end of Children so that
        /// it also covers the panels, and the fade's final callback then replaces the scene.
        /// </summary>
        LayerColor MyColorLayer;

        //Layers
        Layer MyMainMenuLayer;
        /// <summary>
        /// Holds the four settings rows and their back button, so the whole block moves as one
        /// node. It is parked at one and a half viewport heights and slides up to sit just under
        /// the settings label.
        /// </summary>
        Layer MySettingsLayer;
        Layer MyPlayLayer;
        /// <summary>
        /// Holds the three pack buttons and the back button. PlayTapped and PlayBackTapped slide it
        /// to y = 70; LevelPackBackTapped and ShowLevelNoMenu park it again.
        /// </summary>
        Layer MyLevelPackLayer;
        //Main Menu
        MenuItemImage MyPlayButton;
        MenuItemImage MyOptionsButton;
        MenuItemImage MyHelpButton;
        /// <summary>
        /// Each main-menu button sits in a one-item Menu of its own, so that Play, Options and Help
        /// can each be placed anywhere inside the main menu layer instead of being stacked in a
        /// row.
        /// </summary>
        Menu MyPlayMenu;
        Menu MyMainOptionsMenu;
        Menu MyMainHelpMenu;

        //Options Menu
        Sprite MyOptionsLabel;
        MenuItemImage MySettingsButton;
        MenuItemImage MyCreditsButton;
        MenuItemImage MyStatisticsButton;
        MenuItemImage MyOptionsBackButton;
        /// <summary>
        /// All four options buttons share this one vertical Menu, so they slide as one node. Its
        /// Actions count is the guard used by OptionsSettingsTapped, CreditsTapped,
        /// StatisticsTapped and OptionsBackTapped.
        /// </summary>
        Menu MyOptionsMenu;

        //Help Menu
        MenuItemImage MyMoreGamesButton;
        MenuItemImage MyInstructionsButton;
        MenuItemImage MyHelpBackButton;
        Sprite MyHelpLabel;
        /// <summary>
        /// Instructions, More Games and Back share this vertical Menu. InstructionsTapped and
        /// HelpBackTapped refuse to run while it still has actions queued.
        /// </summary>
        Menu MyHelpMenu;

        //Setting Menu
        Menu MyMusicMenu;
        Menu MySoundMenu;
        Menu MySettingsBackMenu;
        Menu MyThemeMenu;
        Menu MyDifficultyMenu;

        Sprite MySettingsLabel;
        Sprite MyMusicLabel;
        Sprite MySoundLabel;
        Sprite MyThemeLabel;
        Sprite MyDifficultyLabel;

        MenuItemImage MyMusicYesButton;
        MenuItemImage MyMusicNoButton;
        MenuItemImage MySoundYesButton;
        MenuItemImage MySoundNoButton;
        MenuItemImage MySettingsBackButton;
        MenuItemImage MyCartoonButton;
        MenuItemImage MyFuturisticButton;
        MenuItemImage MyEasyButton;
        MenuItemImage MyNormalButton;
        MenuItemImage MyHardButton;

        /// <summary>
        /// Each toggle shows one child image at a time, and its SelectedIndex is the setting, in
        /// the order its children were given. For music and sound, 0 is Yes and 1 is No. For the
        /// theme, 0 is Cartoon and 1 is Futuristic. For difficulty, 0, 1 and 2 are Easy, Normal and
        /// Hard. The handlers read the index through the sender cast to MenuItemToggle.
        /// </summary>
        MenuItemToggle MyMusicYesNoToggle;
        MenuItemToggle MySoundYesNoToggle;
        MenuItemToggle MyThemeToggle;
        MenuItemToggle MyDifficultyToggle;

        //Play Menu
        Sprite MyPlayLabel;
        Sprite MyLevelLabel;
        /// <summary>
        /// Shows the selected level of the current pack as two digits. ShowLevelNoMenu rewrites it
        /// before the play layer appears, and the increase and decrease handlers rewrite it on
        /// every accepted tap.
        /// </summary>
        Label MyLevelNoLabel;
        MenuItemImage MyIncreaseButton;
        MenuItemImage MyDecreaseButton;
        MenuItemImage MyStartButton;
        MenuItemImage MyPlayBackButton;

        /// <summary>
        /// The Opacity of the increase and decrease buttons doubles as their enabled flag. At 255 a
        /// tap is handled; any other value, here 128, makes the handler return right after the
        /// click sound.
        /// </summary>
        Menu MyIncreaseMenu;
        Menu MyDecreaseMenu;
        Menu MyStartMenu;
        Menu MyPlayBackMenu;

        //Credits Menu
        Sprite MyCreditsLabel;
        Sprite MyCreditsText;

        //Instructions Menu
        Sprite MyInstructionsLabel;
        Sprite MyInstructionsImage;

        //Level Pack Menu
        Sprite MyLevelPackLabel;
        MenuItemImage MyBeginningButton;
        MenuItemImage MyEvolutionButton;
        MenuItemImage MyExperienceButton;
        MenuItemImage MyLevelPackBackButton;
        
        /// <summary>
        /// Only the Evolution and Experience buttons are ever dimmed: PlayTapped sets them to 128
        /// when their packs are locked, and their handlers return on exactly that value. Beginning
        /// stays at its starting opacity.
        /// </summary>
        Menu MyBeginningMenu;
        Menu MyEvolutionMenu;
        Menu MyExperienceMenu;
        Menu MyLevelPackBackMenu;

        //Statistics Menu
        Sprite MyStatisticsLabel;
        /// <summary>
        /// Empty until StatisticsTapped fills it with three per-pack totals, one each time the
        /// panel is opened.
        /// </summary>
        Label MyStatisticsText;

        /// <summary>
        /// Hint images along the screen edges. The start prompt shows until the save device is
        /// ready, and Select from then on. Back shows while a sub-panel of the main menu is open.
        /// Purchase is refreshed every normal-phase frame from Guide.IsTrialMode.
        /// </summary>
        Sprite MyStartText;
        Sprite MyBackText;
        Sprite MySelectText;
        Sprite MyPurchaseText;

        /// <summary>
        /// First phase of Update. It stays true until a signed-in player presses A on the start
        /// screen.
        /// </summary>
        bool IsStartShowing;
        /// <summary>
        /// Second phase of Update. It is already true during the start phase and is checked only
        /// once IsStartShowing is false. It turns false when storage is ready and the loaded
        /// settings match the toggles.
        /// </summary>
        bool IsWaitingForSaveDevice;
        /// <summary>
        /// Flipped on every theme tap. With two themes, an even number of taps brings the original
        /// theme back: Cartoon to Futuristic to Cartoon leaves it false. SettingsBackTapped
        /// therefore rebuilds the scene only when the theme really differs.
        /// </summary>
        bool IsThemeChanged;
        /// <summary>
        /// These three flags mark the credits, instructions and statistics panels. Those panels
        /// have no buttons and leave no pad entries, so UpdateTapState is what closes them, and it
        /// does so only when the matching flag is true.
        /// </summary>
        bool IsCreditsShowing;
        bool IsInstructionsShowing;
        bool IsStatisticsShowing;

        /// <summary>
        /// The previous frame's pad state, used to catch releases. It starts with nothing pressed,
        /// and the start screen sets it to the state of the pad that pressed A.
        /// </summary>
        GamePadState MyLastGamePadState;

        /// <summary>
        /// Keeps the one FadeInMusic delegate registered with ScheduledMethods, so that FadeInMusic
        /// can remove that same instance once the volume reaches the bottom.
        /// </summary>
        ScheduledMethodDelegate MyFadeInMusicMethod;

        SoundEffect MyMenuClick;

        /// <summary>
        /// Sizes come from the viewport, and integer properties divide as integers. On a 1280 by
        /// 720 viewport, Width / 2 is 640 and Height * 3 / 4 is 540, while expressions holding a
        /// float keep fractions: Height * 2.75f / 5 is 396. Every panel is built, placed and added
        /// before the toggles are set from GameData and the intro animation is queued.
        /// </summary>
        public MenuScene()
        {
            // The scene opens on the start screen, and the empty pad state means no button counts
            // as held before the first real read.
            this.IsStartShowing = true;
            this.IsWaitingForSaveDevice = true;
            this.MyLastGamePadState = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
            this.IsThemeChanged = false;
            
            //Members
            MyMenuBall = new Sprite(GameState.GameData.CurrentTheme + "MenuBall");
            this.MyMenuBackground = new Sprite(GameState.GameData.CurrentTheme + "MenuBackground");
            this.MyMenuBackground.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
            this.MyMenuLogo = new Sprite(GameState.GameData.CurrentTheme + "MenuLogo");
            // Opaque black, the size of the viewport and placed at the origin, covering the
            // background, logo and start text until the intro fades it away.
            this.MyColorLayer = new LayerColor(new Color(0, 0, 0, 255), Director.Game.GraphicsDevice.Viewport.Width, Director.Game.GraphicsDevice.Viewport.Height);

            //Main Menu
            this.MyPlayButton = new MenuItemImage(GameState.GameData.CurrentTheme + "PlayDefault", GameState.GameData.CurrentTheme + "PlayPressed", string.Empty, PlayTapped);
            this.MyOptionsButton = new MenuItemImage(GameState.GameData.CurrentTheme + "OptionsDefault", GameState.GameData.CurrentTheme + "OptionsPressed", string.Empty, OptionsTapped);
            this.MyHelpButton = new MenuItemImage(GameState.GameData.CurrentTheme + "HelpDefault", GameState.GameData.CurrentTheme + "HelpPressed", string.Empty, HelpTapped);
            this.MyPlayMenu = new Menu(new MenuItem[] { this.MyPlayButton }, MenuAlignment.Horizontal, 0);
            this.MyMainOptionsMenu = new Menu(new MenuItem[] { this.MyOptionsButton }, MenuAlignment.Horizontal, 0);
            this.MyMainHelpMenu = new Menu(new MenuItem[] { this.MyHelpButton }, MenuAlignment.Horizontal, 0);
            this.MyMainMenuLayer = new Layer();
            // Play sits centred at four fifths of the height; Options and Help sit at a quarter
            // and three quarters of the width, at 2.75 fifths of the height. On 1280 by 720 that
            // is (640, 576), (320, 396) and (960, 396), counted from the layer's own position.
            this.MyPlayMenu.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 4 / 5);
            this.MyMainOptionsMenu.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 4, Director.Game.GraphicsDevice.Viewport.Height * 2.75f / 5);
            this.MyMainHelpMenu.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width * 3 / 4, Director.Game.GraphicsDevice.Viewport.Height * 2.75f / 5);
            this.MyMainMenuLayer.Children.Add(this.MyPlayMenu);
            this.MyMainMenuLayer.Children.Add(this.MyMainOptionsMenu);
            this.MyMainMenuLayer.Children.Add(this.MyMainHelpMenu);

            //Options Menu
            this.MyOptionsLabel = new Sprite(GameState.GameData.CurrentTheme + "OptionsText");
            this.MySettingsButton = new MenuItemImage(GameState.GameData.CurrentTheme + "SettingsDefault", GameState.GameData.CurrentTheme + "SettingsPressed", string.Empty, OptionsSettingsTapped);
            this.MyCreditsButton = new MenuItemImage(GameState.GameData.CurrentTheme + "CreditsDefault", GameState.GameData.CurrentTheme + "CreditsPressed", string.Empty, CreditsTapped);
            this.MyStatisticsButton = new MenuItemImage(GameState.GameData.CurrentTheme + "StatisticsDefault", GameState.GameData.CurrentTheme + "StatisticsPressed", string.Empty, StatisticsTapped);
            this.MyOptionsBackButton = new MenuItemImage(GameState.GameData.CurrentTheme + "BackDefault", GameState.GameData.CurrentTheme + "BackPressed", string.Empty, OptionsBackTapped);
            // The four options buttons stack vertically in the order Settings, Credits,
            // Statistics, Back, which is also the order of the pad ring built for them.
            this.MyOptionsMenu = new Menu(new MenuItem[] { this.MySettingsButton, this.MyCreditsButton, this.MyStatisticsButton, this.MyOptionsBackButton }, MenuAlignment.Vertical, -10);
            // Parking positions shared by every label and button panel: labels at minus half the
            // height, above the top edge, and menus at one and a half heights, below the bottom
            // edge. The show actions move labels to an eighth of the height and menus to five
            // eighths; on 720 that is from -360 to 90 and from 1080 to 450.
            this.MyOptionsLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -(Director.Game.GraphicsDevice.Viewport.Height*0.5f));
            this.MyOptionsMenu.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 1.5f);
                      
            //Settings Menu
            this.MySettingsLabel = new Sprite(GameState.GameData.CurrentTheme + "SettingsText");
            //Menu Items
            this.MySoundLabel = new Sprite(GameState.GameData.CurrentTheme + "SoundText");
            this.MyMusicLabel = new Sprite(GameState.GameData.CurrentTheme + "MusicText");
            this.MyThemeLabel = new Sprite(GameState.GameData.CurrentTheme + "ThemeText");
            this.MyDifficultyLabel = new Sprite(GameState.GameData.CurrentTheme + "DifficultyText");
            // The yes, no, theme and difficulty images get no callback of their own; the toggle
            // that wraps them carries the handler and passes itself as the sender.
            this.MyMusicYesButton = new MenuItemImage(GameState.GameData.CurrentTheme + "YesDefault", GameState.GameData.CurrentTheme + "YesPressed", string.Empty, null);
            this.MyMusicNoButton = new MenuItemImage(GameState.GameData.CurrentTheme + "NoDefault", GameState.GameData.CurrentTheme + "NoPressed", string.Empty, null);
            this.MySoundYesButton = new MenuItemImage(GameState.GameData.CurrentTheme + "YesDefault", GameState.GameData.CurrentTheme + "YesPressed", string.Empty, null);
            this.MySoundNoButton = new MenuItemImage(GameState.GameData.CurrentTheme + "NoDefault", GameState.GameData.CurrentTheme + "NoPressed", string.Empty, null);
            this.MySettingsBackButton = new MenuItemImage(GameState.GameData.CurrentTheme + "BackDefault", GameState.GameData.CurrentTheme + "BackPressed", string.Empty, SettingsBackTapped);
            this.MyCartoonButton = new MenuItemImage(GameState.GameData.CurrentTheme + "CartoonDefault", GameState.GameData.CurrentTheme + "CartoonPressed", string.Empty, null);
            this.MyFuturisticButton = new MenuItemImage(GameState.GameData.CurrentTheme + "FuturisticDefault", GameState.GameData.CurrentTheme + "FuturisticPressed", string.Empty, null);
            this.MyEasyButton = new MenuItemImage(GameState.GameData.CurrentTheme + "EasyDefault", GameState.GameData.CurrentTheme + "EasyPressed", string.Empty, null);
            this.MyNormalButton = new MenuItemImage(GameState.GameData.CurrentTheme + "NormalDefault", GameState.GameData.CurrentTheme + "NormalPressed", string.Empty, null);
            this.MyHardButton = new MenuItemImage(GameState.GameData.CurrentTheme + "HardDefault", GameState.GameData.CurrentTheme + "HardPressed", string.Empty, null);

            //Toggles
            this.MySettingsLayer = new Layer();
            this.MyMusicYesNoToggle = new MenuItemToggle(new MenuItem[] { this.MyMusicYesButton, this.MyMusicNoButton }, SettingsMusicYesNoTapped);
            this.MySoundYesNoToggle = new MenuItemToggle(new MenuItem[] { this.MySoundYesButton, this.MySoundNoButton }, SettingsSoundYesNoTapped);
            this.MyThemeToggle = new MenuItemToggle(new MenuItem[] { this.MyCartoonButton, this.MyFuturisticButton }, ThemeTapped);
            // The difficulty toggle has three children, so its index runs from 0 to 2, matching
            // the three cases in DifficultyTapped and in the constructor's switch.
            this.MyDifficultyToggle = new MenuItemToggle(new MenuItem[] { this.MyEasyButton, this.MyNormalButton, this.MyHardButton }, DifficultyTapped);
            this.MyMusicMenu = new Menu(new MenuItem[] { this.MyMusicYesNoToggle }, MenuAlignment.Vertical, 0);
            this.MySoundMenu = new Menu(new MenuItem[] { this.MySoundYesNoToggle }, MenuAlignment.Vertical, 0);
            this.MySettingsBackMenu = new Menu(new MenuItem[] { this.MySettingsBackButton }, MenuAlignment.Vertical, 0);
            this.MyThemeMenu = new Menu(new MenuItem[] { this.MyThemeToggle }, MenuAlignment.Vertical, 0);
            this.MyDifficultyMenu = new Menu(new MenuItem[] { this.MyDifficultyToggle }, MenuAlignment.Vertical, 0);

            //Positioning
            this.MySettingsLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2);
            // The settings layer has two columns, at a quarter and three quarters of the width.
            // Rows are spaced by the music label's height: a label at 0, its toggle at 1.5, the
            // next label at 3 and its toggle at 4.5. With a 40-pixel label that gives 0, 60, 120
            // and 180. Convert.ToInt32 rounds each float to a whole pixel, sending halves to the
            // even neighbour.
            this.MyMusicLabel.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 4), 0);
            this.MyMusicMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 4), Convert.ToInt32(MyMusicLabel.Size.Y * 1.5f));
            this.MySoundLabel.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 4), Convert.ToInt32(MyMusicLabel.Size.Y * 3.0f)); 
            this.MySoundMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 4), Convert.ToInt32(MyMusicLabel.Size.Y * 4.5f));
            this.MyDifficultyLabel.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width * 3 / 4), 0);
            this.MyDifficultyMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width * 3 / 4), Convert.ToInt32(MyMusicLabel.Size.Y * 1.5f));
            this.MyThemeLabel.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width * 3 / 4), Convert.ToInt32(MyMusicLabel.Size.Y * 3.0f));
            this.MyThemeMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width * 3 / 4), Convert.ToInt32(MyMusicLabel.Size.Y * 4.5f));
            // Back is centred under both columns at seven label heights, 280 for a 40-pixel label,
            // counted from the layer's position.
            this.MySettingsBackMenu.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Convert.ToInt32(MyMusicLabel.Size.Y * 7.0f));

            //Add
            this.MySettingsLayer.Children.Add(this.MySoundLabel);
            this.MySettingsLayer.Children.Add(this.MyMusicLabel);
            this.MySettingsLayer.Children.Add(this.MyThemeLabel);
            this.MySettingsLayer.Children.Add(this.MyDifficultyLabel);
            this.MySettingsLayer.Children.Add(this.MySettingsBackMenu);
            this.MySettingsLayer.Children.Add(this.MyThemeMenu);
            this.MySettingsLayer.Children.Add(this.MySoundMenu);
            this.MySettingsLayer.Children.Add(this.MyMusicMenu);
            this.MySettingsLayer.Children.Add(this.MyDifficultyMenu);

            //Help Menu
            this.MyHelpLabel = new Sprite(GameState.GameData.CurrentTheme + "HelpText");
            this.MyInstructionsButton = new MenuItemImage(GameState.GameData.CurrentTheme + "InstructionsDefault", GameState.GameData.CurrentTheme + "InstructionsPressed", string.Empty, InstructionsTapped);
            this.MyMoreGamesButton = new MenuItemImage(GameState.GameData.CurrentTheme + "MoreGamesDefault", GameState.GameData.CurrentTheme + "MoreGamesPressed", string.Empty, MoreGamesTapped);
            this.MyHelpBackButton = new MenuItemImage(GameState.GameData.CurrentTheme + "BackDefault", GameState.GameData.CurrentTheme + "BackPressed", string.Empty, HelpBackTapped);
            // Instructions, More Games and Back stack in that order, which is also the order of
            // the pad ring built in HelpTapped.
            this.MyHelpMenu = new Menu(new MenuItem[] { this.MyInstructionsButton, this.MyMoreGamesButton, this.MyHelpBackButton }, MenuAlignment.Vertical, 0);
            this.MyHelpLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -(Director.Game.GraphicsDevice.Viewport.Height / 2));
            this.MyHelpMenu.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2);

            
            //Play Menu
            this.MyPlayLabel = new Sprite(GameState.GameData.CurrentTheme + "PlayText");
            //Menu Items
            this.MyLevelLabel = new Sprite(GameState.GameData.CurrentTheme + "LevelText");
            // Placeholder text; ShowLevelNoMenu replaces it with the current pack's level before
            // the play layer becomes visible.
            this.MyLevelNoLabel = new Label("01", "MenuFont");
            this.MyIncreaseButton = new MenuItemImage(GameState.GameData.CurrentTheme + "IncreaseDefault", GameState.GameData.CurrentTheme + "IncreasePressed", string.Empty, IncreaseLevelNoTapped);
            this.MyDecreaseButton = new MenuItemImage(GameState.GameData.CurrentTheme + "DecreaseDefault", GameState.GameData.CurrentTheme + "DecreasePressed", string.Empty, DecreaseLevelNoTapped);
            this.MyStartButton = new MenuItemImage(GameState.GameData.CurrentTheme + "StartDefault", GameState.GameData.CurrentTheme + "StartPressed", string.Empty, StartTapped);
            this.MyPlayBackButton = new MenuItemImage(GameState.GameData.CurrentTheme + "BackDefault", GameState.GameData.CurrentTheme + "BackPressed", string.Empty, PlayBackTapped);

            this.MyPlayLayer = new Layer();
            this.MyIncreaseMenu = new Menu(new MenuItem[] { this.MyIncreaseButton }, MenuAlignment.Vertical, 0);
            this.MyDecreaseMenu = new Menu(new MenuItem[] { this.MyDecreaseButton }, MenuAlignment.Vertical, 0);
            this.MyStartMenu = new Menu(new MenuItem[] { this.MyStartButton }, MenuAlignment.Vertical, 0);
            this.MyPlayBackMenu = new Menu(new MenuItem[] { this.MyPlayBackButton }, MenuAlignment.Vertical, 0);

            //Positioning
            this.MyPlayLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, - (Director.Game.GraphicsDevice.Viewport.Height / 2));
            // Rows on the level number screen use the level label's height: the label at half a
            // height, the number at 2.5 heights plus 5 pixels, and the arrows 96 pixels either
            // side of centre at 2.5 heights. With a 40-pixel label on a 1280-wide screen, the
            // arrows sit at (736, 100) and (544, 100) within the layer.
            this.MyLevelLabel.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y / 2));
            this.MyLevelNoLabel.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y * 2.5f + 5));
            this.MyIncreaseMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2 + 96), Convert.ToInt32(MyLevelLabel.Size.Y * 2.5f));
            this.MyDecreaseMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2 - 96), Convert.ToInt32(MyLevelLabel.Size.Y * 2.5f));
            // Start is at 5.25 label heights and Back at 8, so the pad chain built for this screen
            // runs downward from the arrows through Start to Back.
            this.MyStartMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y * 5.25f));
            this.MyPlayBackMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y * 8.0f));
            //Add
            this.MyPlayLayer.Children.Add(this.MyLevelLabel);
            this.MyPlayLayer.Children.Add(this.MyLevelNoLabel);
            this.MyPlayLayer.Children.Add(this.MyIncreaseMenu);
            this.MyPlayLayer.Children.Add(this.MyDecreaseMenu);
            this.MyPlayLayer.Children.Add(this.MyStartMenu);
            this.MyPlayLayer.Children.Add(this.MyPlayBackMenu);
            
            //Credits Menu
            this.MyCreditsLabel = new Sprite(GameState.GameData.CurrentTheme + "CreditsText");
            // The credits body is a single image, not text, so it shows the same content for every
            // save and player.
            this.MyCreditsText = new Sprite(GameState.GameData.CurrentTheme + "Credits");
            this.MyCreditsLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -(Director.Game.GraphicsDevice.Viewport.Height * 0.5f));
            this.MyCreditsText.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 1.5f);

            //Instructions Menu
            this.MyInstructionsLabel = new Sprite(GameState.GameData.CurrentTheme + "InstructionsText");
            this.MyInstructionsImage = new Sprite(GameState.GameData.CurrentTheme + "Instructions");
            this.MyInstructionsLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -(Director.Game.GraphicsDevice.Viewport.Height * 0.5f));
            this.MyInstructionsImage.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 1.5f);

            //Level Pack
            this.MyLevelPackLabel = new Sprite(GameState.GameData.CurrentTheme + "LevelPackText");
            //Menu Items
            this.MyBeginningButton = new MenuItemImage(GameState.GameData.CurrentTheme + "BeginningDefault", GameState.GameData.CurrentTheme + "BeginningPressed", string.Empty, LevelPackBeginningTapped);
            this.MyEvolutionButton = new MenuItemImage(GameState.GameData.CurrentTheme + "EvolutionDefault", GameState.GameData.CurrentTheme + "EvolutionPressed", string.Empty, LevelPackEvolutionTapped);
            this.MyExperienceButton = new MenuItemImage(GameState.GameData.CurrentTheme + "ExperienceDefault", GameState.GameData.CurrentTheme + "ExperiencePressed", string.Empty, LevelPackExperienceTapped);
            this.MyLevelPackBackButton = new MenuItemImage(GameState.GameData.CurrentTheme + "BackDefault", GameState.GameData.CurrentTheme + "BackPressed", string.Empty, LevelPackBackTapped);
            
            this.MyLevelPackLayer = new Layer();
            this.MyBeginningMenu = new Menu(new MenuItem[] { this.MyBeginningButton }, MenuAlignment.Vertical, 0);
            this.MyEvolutionMenu = new Menu(new MenuItem[] { this.MyEvolutionButton }, MenuAlignment.Vertical, 0);
            this.MyExperienceMenu = new Menu(new MenuItem[] { this.MyExperienceButton }, MenuAlignment.Vertical, 0);
            this.MyLevelPackBackMenu = new Menu(new MenuItem[] { this.MyLevelPackBackButton }, MenuAlignment.Vertical, 0);

            //Positioning
            this.MyLevelPackLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, - (Director.Game.GraphicsDevice.Viewport.Height / 2));
            // The pack rows use the level label's height again, spaced 2.25 heights apart at 4,
            // 6.25, 8.5 and 10.75. With a 40-pixel label that is 160, 250, 340 and 430, plus the
            // layer's final offset of 70.
            this.MyBeginningMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y * 4.0f));
            this.MyEvolutionMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y * 6.25f));
            this.MyExperienceMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y * 8.5f));
            this.MyLevelPackBackMenu.Position = new Vector2(Convert.ToInt32(Director.Game.GraphicsDevice.Viewport.Width / 2), Convert.ToInt32(MyLevelLabel.Size.Y * 10.75f));
            //Add
            this.MyLevelPackLayer.Children.Add(this.MyBeginningMenu);
            this.MyLevelPackLayer.Children.Add(this.MyEvolutionMenu);
            this.MyLevelPackLayer.Children.Add(this.MyExperienceMenu);
            this.MyLevelPackLayer.Children.Add(this.MyLevelPackBackMenu);

            //Statistics Menu
            this.MyStatisticsLabel = new Sprite(GameState.GameData.CurrentTheme + "StatisticsText");
            // Uses the same font as the level number. Its text is set only in StatisticsTapped.
            this.MyStatisticsText = new Label("", "MenuFont");
            this.MyStatisticsLabel.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -(Director.Game.GraphicsDevice.Viewport.Height / 2));
            this.MyStatisticsText.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2);

            //Add
            this.MyMenuLogo.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, this.MyMenuLogo.Size.Y / 2 + 40);
            this.MyColorLayer.Position = Vector2.Zero;
            // With the origin set to (0.5, 0.5), the ball turns about that point in both the intro
            // spin and the endless spin.
            this.MyMenuBall.Position = new Vector2(-250, this.MyMenuLogo.Size.Y / 2 + 130);
            this.MyMenuBall.Origin = new Vector2(0.5f, 0.5f);
            // All four layers start one and a half viewport heights down. Their children were laid
            // out as if the layer sat at zero, so they begin below the screen. The show actions
            // then move the main menu to zero, the level pack layer to y = 70, and the settings
            // and play layers to a settings-label height plus a margin.
            this.MyMainMenuLayer.Position = new Vector2(0, Director.Game.GraphicsDevice.Viewport.Height * 1.5f);
            this.MySettingsLayer.Position = new Vector2(0, Director.Game.GraphicsDevice.Viewport.Height * 1.5f);
            this.MyPlayLayer.Position = new Vector2(0, Director.Game.GraphicsDevice.Viewport.Height * 1.5f);
            this.MyLevelPackLayer.Position = new Vector2(0, Director.Game.GraphicsDevice.Viewport.Height * 1.5f);
            // Hidden panels are both parked off screen and marked invisible. The show sequences
            // set Visible before sliding in, and the hide sequences clear it after sliding out.
            this.MySettingsLabel.Visible = false;
            this.MySettingsLayer.Visible = false;
            this.MyOptionsLabel.Visible = false;
            this.MyOptionsMenu.Visible = false;
            this.MyHelpLabel.Visible = false;
            this.MyHelpMenu.Visible = false;
            this.MyCreditsLabel.Visible = false;
            this.MyCreditsText.Visible = false;
            this.MyPlayLayer.Visible = false;
            this.MyLevelPackLabel.Visible = false;
            this.MyLevelPackLayer.Visible = false;
            this.MyStatisticsLabel.Visible = false;
            this.MyStatisticsText.Visible = false;

            // The hint images use fixed names without the theme prefix, so they look the same in
            // both themes.
            this.MyStartText = new Sprite("PressAtoStart");
            this.MyStartText.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 4);
            this.MySelectText = new Sprite("SelectText");
            // Select's centre is set so that its right and bottom edges sit 50 pixels from the
            // screen edges. With a 100 by 40 image on 1280 by 720, the centre lands at (1180,
            // 650).
            this.MySelectText.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width - 50 - (this.MySelectText.Size.X / 2), Director.Game.GraphicsDevice.Viewport.Height - 50 - (this.MySelectText.Size.Y / 2));
            this.MySelectText.Visible = false;
            this.MyBackText = new Sprite("BackText");
            // Back is placed 10 pixels left of Select. With Select 100 wide and Back 80 wide,
            // Select spans 1130 to 1230 and Back spans 1040 to 1120. It takes its height from
            // Select's, so both share the same centre line.
            this.MyBackText.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width - 60 - this.MySelectText.Size.X - (this.MyBackText.Size.X / 2), Director.Game.GraphicsDevice.Viewport.Height - 50 - (this.MySelectText.Size.Y / 2));
            this.MyBackText.Visible = false;
            this.MyPurchaseText = new Sprite("PurchaseText");
            // Purchase mirrors Select on the left side: its left edge is 50 pixels from the screen
            // edge, on the same centre line.
            this.MyPurchaseText.Position = new Vector2(50 + (this.MyPurchaseText.Size.X / 2), Director.Game.GraphicsDevice.Viewport.Height - 50 - (this.MySelectText.Size.Y / 2));
            this.MyPurchaseText.Visible = false;

            // Add all the children to the children list
            this.Children.Add(this.MyMenuBackground);
            this.Children.Add(this.MyMenuLogo);
            this.Children.Add(this.MyStartText);
            this.Children.Add(this.MySelectText);
            this.Children.Add(this.MyBackText);
            this.Children.Add(this.MyPurchaseText);
            this.Children.Add(this.MyColorLayer);
            this.Children.Add(this.MyMenuBall);
            
            // Panels are added after the black layer, so the fades to black in PlayTapped,
            // StartTapped, SettingsBackTapped and the pack handlers first move the black layer to
            // the end to cover them.
            this.Children.Add(this.MyMainMenuLayer);
            this.Children.Add(this.MyOptionsLabel);
            this.Children.Add(this.MyOptionsMenu);
            this.Children.Add(this.MyHelpLabel);
            this.Children.Add(this.MyHelpMenu);
            this.Children.Add(this.MyCreditsLabel);
            this.Children.Add(this.MyCreditsText);
            this.Children.Add(this.MyInstructionsLabel);
            this.Children.Add(this.MyInstructionsImage);
            this.Children.Add(this.MySettingsLayer);
            this.Children.Add(this.MySettingsLabel);
            this.Children.Add(this.MyPlayLabel);
            this.Children.Add(this.MyPlayLayer);
            this.Children.Add(this.MyLevelPackLabel);
            this.Children.Add(this.MyLevelPackLayer);
            this.Children.Add(this.MyStatisticsLabel);
            this.Children.Add(this.MyStatisticsText);
             
            // Update the settings menu accordingly
            if (GameState.GameData.PlayMusic)
            {
                // The music and sound toggles list Yes before No, so on maps to index 0 and off to
                // index 1. The same mapping is used by the check in Update and by the two yes/no
                // handlers.
                this.MyMusicYesNoToggle.SelectedIndex = 0;
            }
            else
            {
                this.MyMusicYesNoToggle.SelectedIndex = 1;
            }

            if (GameState.GameData.PlaySound)
            {
                this.MySoundYesNoToggle.SelectedIndex = 0;
            }
            else
            {
                this.MySoundYesNoToggle.SelectedIndex = 1;
            }

            // Any theme string other than exactly Cartoon shows as index 1, the Futuristic image.
            if (GameState.GameData.CurrentTheme == "Cartoon")
            {
                this.MyThemeToggle.SelectedIndex = 0;
            }
            else
            {
                this.MyThemeToggle.SelectedIndex = 1;
            }

            // The cast truncates the stored float, and only 208, 240 and 272 select an index. Any
            // other value leaves the index the toggle had after construction. These are the three
            // values DifficultyTapped stores, 32 apart, which is why Update can also compute the
            // index as (value - 208) / 32.
            switch ((int)GameState.GameData.GameDifficulty)
            {
                case 208:
                    this.MyDifficultyToggle.SelectedIndex = 0;
                    break;
                case 240:
                    this.MyDifficultyToggle.SelectedIndex = 1;
                    break;
                case 272:
                    this.MyDifficultyToggle.SelectedIndex = 2;
                    break;
            }

            //Done loading
            this.MyMenuClick = Director.Content.Load<SoundEffect>("MenuClick");
            // The intro spins the ball two full turns and eases it to five and a half eighths of
            // the width, both over one second, because ActionSpawn runs the two together. The
            // sequence then calls RollAnimationFinished. On a 1280-wide screen the ball stops at x
            // = 880.
            ActionInterval spinBall = new ActionEaseSineOut(new ActionRotateBy(TimeSpan.FromSeconds(1.0f), 360.0f * 2));
            ActionInterval moveBall = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(1.0f), new Vector2(Director.Game.GraphicsDevice.Viewport.Width * 5.5f / 8, this.MyMenuLogo.Size.Y / 2 + 130)));
            ActionCallMethod animationFinishedMethod = new ActionCallMethod(RollAnimationFinished);
            Action ballAction = new ActionSpawn(new Action[] { spinBall, moveBall });
            Action action = new ActionSequence(new Action[] { ballAction, animationFinishedMethod });
            // The menu song starts only if music is on, the game has control of the media player,
            // and nothing is already playing. A rebuilt MenuScene therefore does not restart a
            // song that is still running.
            if (GameState.GameData.PlayMusic && Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl && Microsoft.Xna.Framework.Media.MediaPlayer.State != Microsoft.Xna.Framework.Media.MediaState.Playing)
            {

                Microsoft.Xna.Framework.Media.Song menuMusic = Draterio.Xna.Framework.Director.Content.Load<Microsoft.Xna.Framework.Media.Song>("Menu");
                Microsoft.Xna.Framework.Media.MediaPlayer.Play(menuMusic);
                Microsoft.Xna.Framework.Media.MediaPlayer.IsRepeating = true;
                
            }
            // The intro starts only once this action is queued, so the ball stays off screen until
            // the scene first updates.
            this.MyMenuBall.Actions.Add(action);
        }
        #region Start Specific Animations
        /// <summary>
        /// Runs when the roll ends. The ball gets an endless spin of one turn every five seconds,
        /// and the black layer fades out over half a second to reveal the background, logo and
        /// start text.
        /// </summary>
        private void RollAnimationFinished(object sender){
            Action rotate = new ActionRepeatForever(new ActionRotateBy(TimeSpan.FromSeconds(5), 360));
            this.MyMenuBall.Actions.Add(rotate);
            ActionInterval fadeOutAction = new ActionFadeOut(TimeSpan.FromSeconds(0.5));
            ActionCallMethod fadeAnimationFinishedMethod = new ActionCallMethod(FadeAnimationCompleted);
            Action colorLayerAction = new ActionSpawn(new Action[] { fadeOutAction, fadeAnimationFinishedMethod });
            this.MyColorLayer.Actions.Add(colorLayerAction);
        }
        private void FadeAnimationCompleted(object sender)
        {
            
        }
        /// <summary>
        /// Slides the main menu layer to zero over half a second and gives the pad its first
        /// entries, with Play focused. Each entry is keyed by its own button and names it first.
        /// Play's entry names Options, Help and Options in the next three slots. Options and Help
        /// each name the other twice and Play last.
        /// </summary>
        private void MoveInMainMenuAfterStart()
        {
            ActionInterval MainMenuMove = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), Vector2.Zero));
            this.MyMainMenuLayer.Actions.Add(MainMenuMove);

            XBoxMenuManager.Clear();
            // These same three entries are rebuilt in OptionsBackTapped, HelpBackTapped and
            // LevelPackBackTapped; only the focused button differs, so any change to the layout
            // has to be made in all four places.
            XBoxMenuManager.MenuItems.Add(MyPlayButton, new XBoxMenuItem(MyPlayButton, MyOptionsButton, MyHelpButton, MyOptionsButton, null));
            XBoxMenuManager.MenuItems.Add(MyOptionsButton, new XBoxMenuItem(MyOptionsButton, MyHelpButton, MyHelpButton, null, MyPlayButton));
            XBoxMenuManager.MenuItems.Add(MyHelpButton, new XBoxMenuItem(MyHelpButton, MyOptionsButton, MyOptionsButton, null, MyPlayButton));
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyPlayButton];
        }
        #endregion

        /// <summary>
        /// Each frame runs exactly one of the three phases: start screen, save-device wait, or
        /// normal menu. The base update runs afterwards unless the scene is being replaced.
        /// </summary>
        public override void Update(GameTime gameTime, Transformation transform)
        {
            if (this.IsStartShowing)
            {
                // Any of the four pads may start the menu. Each pad is read and acted on if A is
                // down. The loop does not stop early, so it still checks the later pads after one
                // of them has ended the start phase in the same frame.
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; ++index)
                {

                    GamePadState padState = GamePad.GetState(index);

                    // A is checked as held, not as a release, so the press is caught on the first
                    // frame it is seen.
                    if (padState.Buttons.A == ButtonState.Pressed)
                    {
                        // Storing this state keeps the held A as the previous state, so the first
                        // normal-phase frame does not see a fresh press.
                        this.MyLastGamePadState = padState;
                        // No profile is signed in on that pad. The sign-in guide opens for one
                        // player, with false allowing local profiles as well as online ones, and
                        // the start screen stays, so the player presses A again after signing in.
                        if (Gamer.SignedInGamers[index] == null)
                        {
                            Guide.ShowSignIn(1, false);
                        }
                        else if (Director.PlayerIndex != index || GameState.SaveDevice == null)
                        {
                            // This is a different pad from the stored one, or no save device
                            // exists yet. A save device is bound to this pad, the player is asked
                            // to choose storage, and this pad becomes the one every later read
                            // uses. The waiting phase then polls IsReady until the choice
                            // completes.
                            PlayerSaveDevice saveDevice = new PlayerSaveDevice(index);
                            GameState.SetSaveDevice(saveDevice);
                            GameState.SaveDevice.PromptForDevice();
                            Director.PlayerIndex = index;
                            this.IsStartShowing = false;
                        }
                        else
                        {
                            // Same pad and a save device already set, as when a rebuilt MenuScene
                            // starts: the storage prompt is skipped.
                            this.IsStartShowing = false;
                        }
                    }
                }
            }
            else if (this.IsWaitingForSaveDevice)
            {
                // The wait ends when storage reports ready, or when there is no save device at
                // all.
                if (GameState.SaveDevice == null || GameState.SaveDevice.IsReady)
                {
                    // Loading here overwrites GameData. The toggles still show the values from
                    // construction, which the next check compares against.
                    GameState.LoadSettings();
                    // This menu was built before the saved settings were loaded: build it again with them
                    if (this.MyThemeToggle.SelectedIndex != (GameState.GameData.CurrentTheme == "Cartoon" ? 0 : 1) || this.MyMusicYesNoToggle.SelectedIndex != (GameState.GameData.PlayMusic ? 0 : 1) ||
                        this.MySoundYesNoToggle.SelectedIndex != (GameState.GameData.PlaySound ? 0 : 1) || this.MyDifficultyToggle.SelectedIndex != ((int)GameState.GameData.GameDifficulty - 208) / 32)
                    {
                        // If loading changed any setting, the scene is rebuilt so that the sprites
                        // and toggles use the loaded values. For difficulty, 240 gives (240 - 208)
                        // / 32 = 1, the Normal index. The new scene starts on the start screen
                        // again, but its A press finds the same pad and save device and passes
                        // straight to this phase.
                        Director.ReplaceScene(typeof(MenuScene));
                        // Returning skips base.Update for a scene that is being replaced.
                        return;
                    }
                    // Set so that the release of the A press that left the start screen is not
                    // taken as a tap on the newly focused Play button. When A is already up there
                    // is no release still to come, so the flag is cleared again below.
                    XBoxMenuManager.IgnoreNextButtonUp = true;
                    // The start prompt gives way to the Select hint, and the main menu slides in
                    // with Play focused. Clearing IsWaitingForSaveDevice moves Update to the
                    // normal phase from the next frame.
                    this.MyStartText.Visible = false;
                    this.MySelectText.Visible = true;
                    MoveInMainMenuAfterStart();
                    this.IsWaitingForSaveDevice = false;
                    if (GamePad.GetState(Director.PlayerIndex).Buttons.A == ButtonState.Released)
                    {
                        XBoxMenuManager.IgnoreNextButtonUp = false;
                    }
                }
            }
            else
            {
                // Refreshed every frame, so the hint disappears as soon as the game leaves trial
                // mode while this menu is open.
                this.MyPurchaseText.Visible = Guide.IsTrialMode;
                // UpdateTapState returns false on every path, so base.Update runs after it in this
                // phase.
                if (UpdateTapState())
                {
                    return;
                }
            }
            
            base.Update(gameTime, transform);
        }

        /// <summary>
        /// Reads only the pad at Director.PlayerIndex and acts on releases: a button counts once,
        /// on the frame it goes from down in MyLastGamePadState to up now. Releasing B, Back or A
        /// closes whichever button-less panel is open. Releasing Y opens the marketplace. The
        /// current state is stored last for the next frame.
        /// </summary>
        private bool UpdateTapState()
        {
            GamePadState padState = GamePad.GetState(Director.PlayerIndex);

            // A, B and Back all close the credits, instructions or statistics panel, since none of
            // those panels has a button to focus.
            if ((this.MyLastGamePadState.IsButtonDown(Buttons.B) && padState.IsButtonUp(Buttons.B)) ||
                (this.MyLastGamePadState.IsButtonDown(Buttons.Back) && padState.IsButtonUp(Buttons.Back)) ||
                (this.MyLastGamePadState.IsButtonDown(Buttons.A) && padState.IsButtonUp(Buttons.A)))
            {
                if (this.IsCreditsShowing)
                {
                    // The close is ignored while the panel is still sliding in, so a release
                    // during its entry is dropped rather than starting an exit partway through the
                    // slide.
                    if (this.MyCreditsText.Actions.Count == 0)
                    {
                        CreditsBackTapped();
                    }
                }
                else if (this.IsInstructionsShowing)
                {
                    if (this.MyInstructionsImage.Actions.Count == 0)
                    {
                        InstructionsBackTapped();
                    }
                }
                else if (this.IsStatisticsShowing && this.MyStatisticsText.Actions.Count == 0)
                {
                    StatisticsBackTapped();
                }
            }

            // Open the marketplace
            if (this.MyLastGamePadState.IsButtonDown(Buttons.Y) && padState.IsButtonUp(Buttons.Y))
            {
                // Buying needs a profile signed in on the active pad with the AllowPurchaseContent
                // privilege. Without both, the sign-in guide opens instead of the marketplace.
                if (Gamer.SignedInGamers[Director.PlayerIndex] == null || !Gamer.SignedInGamers[Director.PlayerIndex].Privileges.AllowPurchaseContent)
                {
                    Guide.ShowSignIn(1, false);
                }
                else
                {
                    Guide.ShowMarketplace(Director.PlayerIndex);
                }
            }

            // Stored on every path, so each release is seen exactly once.
            this.MyLastGamePadState = padState;
            return false;
        }

        #region Main Scene Methods
        /// <summary>
        /// With HighestLevel at 1 there is no level to choose yet, so the menu fades to black and
        /// GameScene starts directly. Otherwise the logo, ball and main menu leave, and the level
        /// pack panel enters with locked packs dimmed.
        /// </summary>
        private void PlayTapped(object sender)
        {
            // While the main menu is still sliding in or out, a Play tap is ignored.
            if (this.MyMainMenuLayer.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // If this the first time, just go straight to game
            if (GameState.GameData.HighestLevel == 1)
            {
                // The music fade runs only while the game controls the player and music is on;
                // otherwise there is nothing of the menu's to stop.
                if (GameState.GameData.PlayMusic && Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
                {
                    // FadeInMusic is called every frame from now on, lowering the volume while the
                    // screen goes black, then stopping the song and unregistering itself.
                    this.MyFadeInMusicMethod = new ScheduledMethodDelegate(FadeInMusic);
                    ScheduledMethods.Add(this.MyFadeInMusicMethod);
                }

                //Fade out the main menu
                this.Children.Remove(this.MyColorLayer);
                // Removing and adding again moves the black layer to the end of Children, so it
                // covers the panels that were added after it.
                this.Children.Add(this.MyColorLayer);
                this.MyColorLayer.Visible = true;
                // The black layer fades to opaque in half a second and holds for half a second,
                // then PlayFadeInFinished replaces the scene with GameScene.
                ActionFadeIn fadeIn = new ActionFadeIn(TimeSpan.FromSeconds(0.5));
                ActionInterval delay = new ActionInterval(TimeSpan.FromSeconds(0.5));
                ActionCallMethod playFadeInFinished = new ActionCallMethod(PlayFadeInFinished);
                ActionSequence fadeInSequence = new ActionSequence(fadeIn, delay, playFadeInFinished);
                this.MyColorLayer.Actions.Add(fadeInSequence);
                // The pad entries are cleared so that no button can be chosen during the fade.
                XBoxMenuManager.Clear();
            }
            else
            {
                //Update the buttons
                if (GameState.IsEvolutionUnlocked())
                {
                    // Opacity 255 shows an unlocked pack. 128 marks a locked one, and
                    // LevelPackEvolutionTapped and LevelPackExperienceTapped return on exactly
                    // that value.
                    this.MyEvolutionButton.Opacity = 255;
                }
                else
                {
                    this.MyEvolutionButton.Opacity = 128;
                }
                if (GameState.IsExperienceUnlocked())
                {
                    this.MyExperienceButton.Opacity = 255;
                }
                else
                {
                    this.MyExperienceButton.Opacity = 128;
                }

                // Hide the main menu scene and move it out
                ActionInterval hideMainMenu = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0, Director.Game.GraphicsDevice.Viewport.Height * 1.5f)));
                // The exit: the main menu eases back to its parked height and turns invisible at
                // the end. The logo and ball use relative moves, up by half the viewport height,
                // so the later move down by the same amount puts them back where they were.
                ActionVisible visibleMainMenu = new ActionVisible(false);
                ActionSequence hideMainMenuSequence = new ActionSequence(hideMainMenu, visibleMainMenu);
                this.MyMainMenuLayer.Actions.Add(hideMainMenuSequence);

                // On 720 the logo and ball move up by 360 pixels, far enough for the logo, whose
                // top edge sits 40 pixels from the top, to leave the screen.
                ActionInterval moveAwayLogo = new ActionEaseSineIn(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, -(Director.Game.GraphicsDevice.Viewport.Height / 2))));
                ActionVisible makeLogoInvisible = new ActionVisible(false);
                ActionSequence moveAwayLogoSequence = new ActionSequence(moveAwayLogo, makeLogoInvisible);

                ActionInterval moveAwayBall = new ActionEaseSineIn(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0, -(Director.Game.GraphicsDevice.Viewport.Height / 2))));
                ActionVisible makeBallInvisible = new ActionVisible(false);
                ActionSequence moveAwayBallSequence = new ActionSequence(moveAwayBall, makeBallInvisible);
                this.MyMenuLogo.Actions.Add(moveAwayLogoSequence);
                this.MyMenuBall.Actions.Add(moveAwayBallSequence);

                // Bring in and show the play label
                ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
                // The entry waits 0.5 seconds, the length of the exit, so the level pack panel
                // comes in only after the main menu has gone. Then the label turns visible and
                // slides to an eighth of the height.
                ActionVisible makeLevelPackLabelVisible = new ActionVisible(true);
                ActionInterval levelPackLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
                ActionSequence levelPackLabelSequence = new ActionSequence(delayAppear, makeLevelPackLabelVisible, levelPackLabelShow);
                MyLevelPackLabel.Actions.Add(levelPackLabelSequence);
                ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
                ActionVisible makeLevelPackLayerVisible = new ActionVisible(true);
                // The level pack layer stops at y = 70, not at zero, which lowers its rows to
                // leave room for the label above.
                ActionInterval levelPackLayerShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0, 70.0f)));
                ActionSequence levelPackLayerSequence = new ActionSequence(delayAppear2, makeLevelPackLayerVisible, levelPackLayerShow);
                MyLevelPackLayer.Actions.Add(levelPackLayerSequence);
                XBoxMenuManager.Clear();
                // The four pack buttons form a ring through the last two arguments: each entry
                // names the previous and the next button in list order, and Beginning and Back
                // name each other to close it.
                XBoxMenuManager.MenuItems.Add(MyBeginningButton, new XBoxMenuItem(MyBeginningButton, null, null, MyLevelPackBackButton, MyEvolutionButton));
                XBoxMenuManager.MenuItems.Add(MyEvolutionButton, new XBoxMenuItem(MyEvolutionButton, null, null, MyBeginningButton, MyExperienceButton));
                XBoxMenuManager.MenuItems.Add(MyExperienceButton, new XBoxMenuItem(MyExperienceButton, null, null, MyEvolutionButton, MyLevelPackBackButton));
                XBoxMenuManager.MenuItems.Add(MyLevelPackBackButton, new XBoxMenuItem(MyLevelPackBackButton, null, null, MyExperienceButton, MyBeginningButton));
                // Focus starts on Beginning, the one pack that is never dimmed, and Back becomes
                // the back item.
                XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyBeginningButton];
                XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyLevelPackBackButton];
                // The Back hint appears because this panel has a back item; the handlers that
                // return to the main menu hide it again.
                this.MyBackText.Visible = true;
            }
        }

        /// <summary>
        /// Same exit as PlayTapped, followed by the options label and menu entering after half a
        /// second. Focus goes to Settings.
        /// </summary>
        private void OptionsTapped(object sender)
        {
            // While the main menu still moves, the tap is ignored.
            if (this.MyMainMenuLayer.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Hide the main menu scene and move it out
            ActionInterval hideMainMenu = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0, Director.Game.GraphicsDevice.Viewport.Height * 1.5f)));
            ActionVisible visibleMainMenu = new ActionVisible(false);
            ActionSequence hideMainMenuSequence = new ActionSequence(hideMainMenu, visibleMainMenu);
            this.MyMainMenuLayer.Actions.Add(hideMainMenuSequence);

            ActionInterval moveAwayLogo = new ActionEaseSineIn(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, -(Director.Game.GraphicsDevice.Viewport.Height / 2))));
            ActionVisible makeLogoInvisible = new ActionVisible(false);
            ActionSequence moveAwayLogoSequence = new ActionSequence(moveAwayLogo, makeLogoInvisible);

            ActionInterval moveAwayBall = new ActionEaseSineIn(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0, -(Director.Game.GraphicsDevice.Viewport.Height / 2))));
            ActionVisible makeBallInvisible = new ActionVisible(false);
            ActionSequence moveAwayBallSequence = new ActionSequence(moveAwayBall, makeBallInvisible);
            this.MyMenuLogo.Actions.Add(moveAwayLogoSequence);
            this.MyMenuBall.Actions.Add(moveAwayBallSequence);

            // Bring in options menu
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeOptionsLabelVisible = new ActionVisible(true);
            ActionInterval optionsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence optionsLabelSequence = new ActionSequence(delayAppear, makeOptionsLabelVisible, optionsLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeOptionsMenuVisible = new ActionVisible(true);
            ActionInterval optionsMenuShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
            ActionSequence optionsMenuSequence = new ActionSequence(delayAppear2, makeOptionsMenuVisible, optionsMenuShow);

            this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
            this.MyOptionsMenu.Actions.Add(optionsMenuSequence);

            // Update the Xbox Menu System
            XBoxMenuManager.Clear();
            // The options buttons form a ring Settings, Credits, Statistics, Back: each entry
            // names the previous and the next button, and the first and last wrap to each other.
            XBoxMenuManager.MenuItems.Add(MySettingsButton, new XBoxMenuItem(MySettingsButton, null, null, MyOptionsBackButton, MyCreditsButton));
            XBoxMenuManager.MenuItems.Add(MyCreditsButton, new XBoxMenuItem(MyCreditsButton, null, null, MySettingsButton, MyStatisticsButton));
            XBoxMenuManager.MenuItems.Add(MyStatisticsButton, new XBoxMenuItem(MyStatisticsButton, null, null, MyCreditsButton, MyOptionsBackButton));
            XBoxMenuManager.MenuItems.Add(MyOptionsBackButton, new XBoxMenuItem(MyOptionsBackButton, null, null, MyStatisticsButton, MySettingsButton));
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MySettingsButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyOptionsBackButton];
            // Shown because this panel has a back item; OptionsBackTapped hides it again.
            this.MyBackText.Visible = true;
        }

        /// <summary>
        /// Same exit as PlayTapped, followed by the help label and menu entering after half a
        /// second. Focus goes to Instructions, and Back becomes the back item.
        /// </summary>
        private void HelpTapped(object sender)
        {
            if (this.MyMainMenuLayer.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Hide the main menu scene and move it out
            ActionInterval hideMainMenu = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0, Director.Game.GraphicsDevice.Viewport.Height * 1.5f)));
            ActionVisible visibleMainMenu = new ActionVisible(false);
            ActionSequence hideMainMenuSequence = new ActionSequence(hideMainMenu, visibleMainMenu);
            this.MyMainMenuLayer.Actions.Add(hideMainMenuSequence);

            ActionInterval moveAwayLogo = new ActionEaseSineIn(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, -(Director.Game.GraphicsDevice.Viewport.Height / 2))));
            ActionVisible makeLogoInvisible = new ActionVisible(false);
            ActionSequence moveAwayLogoSequence = new ActionSequence(moveAwayLogo, makeLogoInvisible);

            ActionInterval moveAwayBall = new ActionEaseSineIn(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0, -(Director.Game.GraphicsDevice.Viewport.Height / 2))));
            ActionVisible makeBallInvisible = new ActionVisible(false);
            ActionSequence moveAwayBallSequence = new ActionSequence(moveAwayBall, makeBallInvisible);
            this.MyMenuLogo.Actions.Add(moveAwayLogoSequence);
            this.MyMenuBall.Actions.Add(moveAwayBallSequence);

            // Bring in help menu
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeHelpLabelVisible = new ActionVisible(true);
            ActionInterval helpLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence helpLabelSequence = new ActionSequence(delayAppear, makeHelpLabelVisible, helpLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeHelpMenuVisible = new ActionVisible(true);
            ActionInterval helpMenuShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
            ActionSequence helpMenuSequence = new ActionSequence(delayAppear2, makeHelpMenuVisible, helpMenuShow);

            this.MyHelpLabel.Actions.Add(helpLabelSequence);
            this.MyHelpMenu.Actions.Add(helpMenuSequence);
            // Update the Xbox Menu System
            XBoxMenuManager.Clear();
            // Instructions, More Games and Back form a three-entry ring through the last two
            // arguments, in the order they are stacked in the help menu.
            XBoxMenuManager.MenuItems.Add(MyInstructionsButton, new XBoxMenuItem(MyInstructionsButton, null, null, MyHelpBackButton, MyMoreGamesButton));
            XBoxMenuManager.MenuItems.Add(MyMoreGamesButton, new XBoxMenuItem(MyMoreGamesButton, null, null, MyInstructionsButton, MyHelpBackButton));
            XBoxMenuManager.MenuItems.Add(MyHelpBackButton, new XBoxMenuItem(MyHelpBackButton, null, null, MyMoreGamesButton, MyInstructionsButton));
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyInstructionsButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyHelpBackButton];
            this.MyBackText.Visible = true;
        }

        /// <summary>
        /// Options leave while the settings label slides to an eighth of the height and the
        /// settings layer slides to the label's height plus 50, each after a half-second delay.
        /// </summary>
        private void OptionsSettingsTapped(object sender)
        {
            // One guard covers all four options buttons, since they share the options menu node.
            if (this.MyOptionsMenu.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            ActionVisible makeOptionsLabelInvisible = new ActionVisible(false);
            ActionInterval optionsLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence optionsLabelSequence = new ActionSequence(optionsLabelHide, makeOptionsLabelInvisible);
            ActionInterval optionsMenuHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeOptionsMenuInvisible = new ActionVisible(false);
            ActionSequence optionsMenuSequence = new ActionSequence(optionsMenuHide, makeOptionsMenuInvisible);
            this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
            this.MyOptionsMenu.Actions.Add(optionsMenuSequence);
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeSettingsLabelVisible = new ActionVisible(true);
            ActionInterval settingsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence settingsLabelSequence = new ActionSequence(delayAppear, makeSettingsLabelVisible, settingsLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeSettingsLayerVisible = new ActionVisible(true);
            // The layer's final y is measured from the settings label's own height, so the rows
            // clear the label whatever size the themed image has.
            ActionInterval settingsLayerShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0, this.MySettingsLabel.Size.Y + 50)));
            ActionSequence settingsLayerSequence = new ActionSequence(delayAppear2, makeSettingsLayerVisible, settingsLayerShow);
            this.MySettingsLabel.Actions.Add(settingsLabelSequence);
            this.MySettingsLayer.Actions.Add(settingsLayerSequence);
            // Update the Xbox Menu System
            XBoxMenuManager.Clear();
            // Five controls: Back and the Sound, Music, Difficulty and Theme toggles. Music and
            // Difficulty name each other in their first two slots, as do Sound and Theme, pairing
            // the two columns row by row. Back is linked to Sound, Theme and Music.
            XBoxMenuManager.MenuItems.Add(MySettingsBackButton, new XBoxMenuItem(MySettingsBackButton, MySoundYesNoToggle, MyThemeToggle, MySoundYesNoToggle, MyMusicYesNoToggle));
            XBoxMenuManager.MenuItems.Add(MySoundYesNoToggle, new XBoxMenuItem(MySoundYesNoToggle, MyThemeToggle, MyThemeToggle, MyMusicYesNoToggle, MySettingsBackButton));
            XBoxMenuManager.MenuItems.Add(MyMusicYesNoToggle, new XBoxMenuItem(MyMusicYesNoToggle, MyDifficultyToggle, MyDifficultyToggle, MySettingsBackButton, MySoundYesNoToggle));
            XBoxMenuManager.MenuItems.Add(MyDifficultyToggle, new XBoxMenuItem(MyDifficultyToggle, MyMusicYesNoToggle, MyMusicYesNoToggle, MySettingsBackButton, MyThemeToggle));
            XBoxMenuManager.MenuItems.Add(MyThemeToggle, new XBoxMenuItem(MyThemeToggle, MySoundYesNoToggle, MySoundYesNoToggle, MyDifficultyToggle, MySettingsBackButton));
            // Focus starts on Back, which is also the back item, so leaving the settings panel
            // takes one press.
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MySettingsBackButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MySettingsBackButton];
        }
        /// <summary>
        /// Options leave, and the credits label and image enter after half a second. Clear leaves
        /// no pad entries, so the panel closes only through UpdateTapState, which IsCreditsShowing
        /// enables.
        /// </summary>
        private void CreditsTapped(object sender)
        {
            if (this.MyOptionsMenu.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            ActionVisible makeOptionsLabelInvisible = new ActionVisible(false);
            ActionInterval optionsLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence optionsLabelSequence = new ActionSequence(optionsLabelHide, makeOptionsLabelInvisible);
            ActionInterval optionsMenuHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeOptionsMenuInvisible = new ActionVisible(false);
            ActionSequence optionsMenuSequence = new ActionSequence(optionsMenuHide, makeOptionsMenuInvisible);
            this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
            this.MyOptionsMenu.Actions.Add(optionsMenuSequence);
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeCreditsLabelVisible = new ActionVisible(true);
            ActionInterval creditsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence creditsLabelSequence = new ActionSequence(delayAppear, makeCreditsLabelVisible, creditsLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeCreditsTextVisible = new ActionVisible(true);
            ActionInterval creditsTextShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
            ActionSequence creditsTextSequence = new ActionSequence(delayAppear2, makeCreditsTextVisible, creditsTextShow);
            this.MyCreditsLabel.Actions.Add(creditsLabelSequence);
            this.MyCreditsText.Actions.Add(creditsTextSequence);

            // Set as soon as the panel starts to enter; UpdateTapState still waits for the credits
            // image to finish moving before it accepts a close.
            this.IsCreditsShowing = true;

            // With no entries, no menu button can be chosen while the credits show; A, B and Back
            // are handled by UpdateTapState instead.
            XBoxMenuManager.Clear();
        }
        /// <summary>
        /// Builds the score text first, then runs the same exit and entry as CreditsTapped. The
        /// text slides to five and a half eighths of the height, a little lower than the other
        /// panels.
        /// </summary>
        private void StatisticsTapped(object sender)
        {
            if (this.MyOptionsMenu.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Each pack adds its name, its total as a whole number, and two line breaks, for
            // example "Beginning Hi Score : 1234" followed by an empty line.
            string sb = string.Empty;
            sb += "Beginning Hi Score : ";
            // GetTotalScore takes no argument, so LevelPack is switched before each call to choose
            // which pack's total it returns.
            GameState.GameData.LevelPack = 1;
            sb += Convert.ToInt32(GameState.GetTotalScore()).ToString() + Environment.NewLine + Environment.NewLine;
            sb += "Evolution Hi Score : ";
            GameState.GameData.LevelPack = 2;
            sb += Convert.ToInt32(GameState.GetTotalScore()).ToString() + Environment.NewLine + Environment.NewLine;
            sb += "Experience Hi Score : ";
            GameState.GameData.LevelPack = 3;
            sb += Convert.ToInt32(GameState.GetTotalScore()).ToString() + Environment.NewLine + Environment.NewLine;
            // After the loop, LevelPack is left at 1 whatever it was before this panel opened.
            GameState.GameData.LevelPack = 1;
            this.MyStatisticsText.Text = sb;

            ActionVisible makeOptionsLabelInvisible = new ActionVisible(false);
            ActionInterval optionsLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence optionsLabelSequence = new ActionSequence(optionsLabelHide, makeOptionsLabelInvisible);
            ActionInterval optionsMenuHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeOptionsMenuInvisible = new ActionVisible(false);
            ActionSequence optionsMenuSequence = new ActionSequence(optionsMenuHide, makeOptionsMenuInvisible);
            this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
            this.MyOptionsMenu.Actions.Add(optionsMenuSequence);
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeStatisticsLabelVisible = new ActionVisible(true);
            ActionInterval statisticsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence statisticsLabelSequence = new ActionSequence(delayAppear, makeStatisticsLabelVisible, statisticsLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeStatisticsTextVisible = new ActionVisible(true);
            ActionInterval statisticsTextShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5.5f / 8.0f)));
            ActionSequence statisticsTextSequence = new ActionSequence(delayAppear2, makeStatisticsTextVisible, statisticsTextShow);
            this.MyStatisticsLabel.Actions.Add(statisticsLabelSequence);
            this.MyStatisticsText.Actions.Add(statisticsTextSequence);

            this.IsStatisticsShowing = true;

            XBoxMenuManager.Clear();
        }

        /// <summary>
        /// Reverses OptionsTapped. The options panel leaves, the logo and ball move down by half
        /// the height after a half-second delay, and the main menu slides back to zero. Focus
        /// returns to Options, the button that opened this panel.
        /// </summary>
        private void OptionsBackTapped(object sender)
        {
            if (this.MyOptionsMenu.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Hide the options menu scene
            ActionVisible makeOptionsLabelInvisible = new ActionVisible(false);
            ActionInterval optionsLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence optionsLabelSequence = new ActionSequence(optionsLabelHide, makeOptionsLabelInvisible);
            ActionInterval optionsMenuHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeOptionsMenuInvisible = new ActionVisible(false);
            ActionSequence optionsMenuSequence = new ActionSequence(optionsMenuHide, makeOptionsMenuInvisible);
            this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
            this.MyOptionsMenu.Actions.Add(optionsMenuSequence);

            //Bring back the logo and main menu
            ActionInterval logoMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible logoMakeVisible = new ActionVisible(true);
            // This relative move cancels the upward move made when the panel opened, so the logo
            // ends exactly where it started.
            ActionInterval logoMoveIn = new ActionEaseSineOut(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence logoSequence = new ActionSequence(logoMoveInDelay, logoMakeVisible, logoMoveIn);
            this.MyMenuLogo.Actions.Add(logoSequence);

            //Bring back the ball
            ActionInterval ballMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible ballMakeVisible = new ActionVisible(true);
            ActionInterval ballMoveIn = new ActionEaseSineOut(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence ballSequence = new ActionSequence(ballMoveInDelay, ballMakeVisible, ballMoveIn);
            this.MyMenuBall.Actions.Add(ballSequence);

            ActionInterval menuMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible menuMakeVisible = new ActionVisible(true);
            // The main menu uses an absolute move back to zero, unlike the relative moves of the
            // logo and ball.
            ActionInterval menuMoveIn = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), Vector2.Zero));
            ActionSequence menuSequence = new ActionSequence(menuMoveInDelay, menuMakeVisible, menuMoveIn);
            this.MyMainMenuLayer.Actions.Add(menuSequence);

            // Update Xbox menu system
            XBoxMenuManager.Clear();
            // The main-menu entries are rebuilt here with the same links as in
            // MoveInMainMenuAfterStart.
            XBoxMenuManager.MenuItems.Add(MyPlayButton, new XBoxMenuItem(MyPlayButton, MyOptionsButton, MyHelpButton, MyOptionsButton, null));
            XBoxMenuManager.MenuItems.Add(MyOptionsButton, new XBoxMenuItem(MyOptionsButton, MyHelpButton, MyHelpButton, null, MyPlayButton));
            XBoxMenuManager.MenuItems.Add(MyHelpButton, new XBoxMenuItem(MyHelpButton, MyOptionsButton, MyOptionsButton, null, MyPlayButton));
            // Focus returns to Options rather than Play, so the selection matches the button the
            // player last used.
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyOptionsButton];
            // The main menu has no back item, so its hint is hidden.
            this.MyBackText.Visible = false;
        }
        /// <summary>
        /// UpdateTapState calls this, not a button, so it takes no sender and has no guard;
        /// UpdateTapState has already checked that the credits image has no actions. Focus returns
        /// to Credits.
        /// </summary>
        private void CreditsBackTapped()
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            ActionVisible makeCreditsLabelInvisible = new ActionVisible(false);
            ActionInterval creditsLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence creditsLabelSequence = new ActionSequence(creditsLabelHide, makeCreditsLabelInvisible);
            ActionInterval creditsTextHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeCreditsTextInvisible = new ActionVisible(false);
            ActionSequence creditsTextSequence = new ActionSequence(creditsTextHide, makeCreditsTextInvisible);
            this.MyCreditsLabel.Actions.Add(creditsLabelSequence);
            this.MyCreditsText.Actions.Add(creditsTextSequence);
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeOptionsLabelVisible = new ActionVisible(true);
            ActionInterval optionsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence optionsLabelSequence = new ActionSequence(delayAppear, makeOptionsLabelVisible, optionsLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeOptionsMenuVisible = new ActionVisible(true);
            ActionInterval optionsMenuShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
            ActionSequence optionsMenuSequence = new ActionSequence(delayAppear2, makeOptionsMenuVisible, optionsMenuShow);
            this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
            this.MyOptionsMenu.Actions.Add(optionsMenuSequence);

            this.IsCreditsShowing = false;

            // Update Xbox menu system
            XBoxMenuManager.Clear();
            XBoxMenuManager.MenuItems.Add(MySettingsButton, new XBoxMenuItem(MySettingsButton, null, null, MyOptionsBackButton, MyCreditsButton));
            XBoxMenuManager.MenuItems.Add(MyCreditsButton, new XBoxMenuItem(MyCreditsButton, null, null, MySettingsButton, MyStatisticsButton));
            XBoxMenuManager.MenuItems.Add(MyStatisticsButton, new XBoxMenuItem(MyStatisticsButton, null, null, MyCreditsButton, MyOptionsBackButton));
            XBoxMenuManager.MenuItems.Add(MyOptionsBackButton, new XBoxMenuItem(MyOptionsBackButton, null, null, MyStatisticsButton, MySettingsButton));
            // Focus returns to the button that opened the closed panel; the statistics and
            // instructions closers do the same for theirs.
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyCreditsButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyOptionsBackButton];
        }
        /// <summary>
        /// If the theme changed, the screen fades to black and the scene is rebuilt with the new
        /// images. Otherwise the settings panel leaves and the options panel comes back. The
        /// options entries are rebuilt on both paths.
        /// </summary>
        private void SettingsBackTapped(object sender)
        {
            // The guard uses the settings layer's actions, so Back is ignored until the layer has
            // finished sliding in.
            if (this.MySettingsLayer.Actions.Count > 0)
                return;
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Only the theme needs a rebuild. The music, sound and difficulty handlers apply and
            // save their changes immediately.
            if (this.IsThemeChanged)
            {
                // The menu song is faded and stopped before the rebuild, so the new MenuScene's
                // constructor finds the player idle and starts the song again if music is on.
                if (GameState.GameData.PlayMusic && Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
                {
                    this.MyFadeInMusicMethod = new ScheduledMethodDelegate(FadeInMusic);
                    ScheduledMethods.Add(this.MyFadeInMusicMethod);
                }

                //Fade out the main menu
                this.Children.Remove(this.MyColorLayer);
                // The black layer moves to the end of Children so it covers the settings panel
                // during the fade.
                this.Children.Add(this.MyColorLayer);
                this.MyColorLayer.Visible = true;
                ActionFadeIn fadeIn = new ActionFadeIn(TimeSpan.FromSeconds(0.5));
                ActionInterval delay = new ActionInterval(TimeSpan.FromSeconds(0.5));
                // After the half-second fade and half-second hold, ThemeChangeFadeInFinished
                // replaces the scene with a new MenuScene.
                ActionCallMethod themeChangeFadeInFinished = new ActionCallMethod(ThemeChangeFadeInFinished);
                ActionSequence fadeInSequence = new ActionSequence(fadeIn, delay, themeChangeFadeInFinished);
                this.MyColorLayer.Actions.Add(fadeInSequence);
            }
            else
            {
                // Hide the settings menu scene and move it in
                ActionInterval hideSettingsLabel = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
                ActionVisible visibleSettingsLabel = new ActionVisible(false);
                ActionSequence hideSettingsLabelSequence = new ActionSequence(hideSettingsLabel, visibleSettingsLabel);
                this.MySettingsLabel.Actions.Add(hideSettingsLabelSequence);

                // The settings layer is parked at one and a half heights again, the same place it
                // started.
                ActionInterval hideSettingsLayer = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0.0f, Director.Game.GraphicsDevice.Viewport.Height * 1.5f)));
                ActionVisible hideSettingsLayerVisible = new ActionVisible(false);
                ActionSequence hideSettingsLayerSequence = new ActionSequence(hideSettingsLayer, hideSettingsLayerVisible);
                this.MySettingsLayer.Actions.Add(hideSettingsLayerSequence);

                // Bring in options menu
                ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
                ActionVisible makeOptionsLabelVisible = new ActionVisible(true);
                ActionInterval optionsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
                ActionSequence optionsLabelSequence = new ActionSequence(delayAppear, makeOptionsLabelVisible, optionsLabelShow);
                ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
                ActionVisible makeOptionsMenuVisible = new ActionVisible(true);
                ActionInterval optionsMenuShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
                ActionSequence optionsMenuSequence = new ActionSequence(delayAppear2, makeOptionsMenuVisible, optionsMenuShow);
                this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
                this.MyOptionsMenu.Actions.Add(optionsMenuSequence);
            }

            // Update the Xbox Menu System
            XBoxMenuManager.Clear();
            // On the theme path these entries last only until the scene is replaced, about a
            // second later.
            XBoxMenuManager.MenuItems.Add(MySettingsButton, new XBoxMenuItem(MySettingsButton, null, null, MyOptionsBackButton, MyCreditsButton));
            XBoxMenuManager.MenuItems.Add(MyCreditsButton, new XBoxMenuItem(MyCreditsButton, null, null, MySettingsButton, MyStatisticsButton));
            XBoxMenuManager.MenuItems.Add(MyStatisticsButton, new XBoxMenuItem(MyStatisticsButton, null, null, MyCreditsButton, MyOptionsBackButton));
            XBoxMenuManager.MenuItems.Add(MyOptionsBackButton, new XBoxMenuItem(MyOptionsBackButton, null, null, MyStatisticsButton, MySettingsButton));
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MySettingsButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyOptionsBackButton];
        }
        /// <summary>
        /// Reads the toggle's SelectedIndex as the new choice. Index 0 (Yes) loads the Menu song
        /// and plays it looping; index 1 stops playback. The player is touched only when the game
        /// controls it, but PlayMusic is stored and saved either way.
        /// </summary>
        private void SettingsMusicYesNoTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            MenuItemToggle toggle = (MenuItemToggle)sender;
            // The click plays before the index is read, using the sound setting, which this
            // handler does not change.
            if (toggle.SelectedIndex == 0)
            {
                //Turn on the background music
                if (Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
                {
                    Microsoft.Xna.Framework.Media.Song menuSong = Draterio.Xna.Framework.Director.Content.Load<Microsoft.Xna.Framework.Media.Song>("Menu");
                    Microsoft.Xna.Framework.Media.MediaPlayer.Play(menuSong);
                    Microsoft.Xna.Framework.Media.MediaPlayer.IsRepeating = true;
                }
                // The flag is set even when the player's own music blocks playback, so the menu
                // song starts the next time a scene finds the game in control.
                GameState.GameData.PlayMusic = true;
            }
            else
            {
                //Turn off the background music
                if (Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
                {
                    Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
                }
                GameState.GameData.PlayMusic = false;
            }
            // Saved on every tap; there is no separate confirm step for settings.
            GameState.SaveSettings();
        }
        /// <summary>
        /// Sets PlaySound from the toggle and saves, then clicks only if sound is now on. Turning
        /// sound on therefore gives a click, and turning it off is silent.
        /// </summary>
        private void SettingsSoundYesNoTapped(object sender)
        {
            MenuItemToggle toggle = (MenuItemToggle)sender;
            if (toggle.SelectedIndex == 0)
            {
                GameState.GameData.PlaySound = true;
            }
            else
            {
                GameState.GameData.PlaySound = false;
            }
            GameState.SaveSettings();
            // Read after the change on purpose, unlike the other handlers, which click before
            // changing anything.
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
        }

        /// <summary>
        /// Stores the theme name in GameData and saves. The images on screen keep the old theme
        /// until SettingsBackTapped rebuilds the scene.
        /// </summary>
        private void ThemeTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            MenuItemToggle toggle = (MenuItemToggle)sender;
            // Index 0 is the Cartoon image and 1 the Futuristic one, the order the toggle was
            // built with.
            if (toggle.SelectedIndex == 0)
            {
                GameState.GameData.CurrentTheme = "Cartoon";
            }
            else
            {
                GameState.GameData.CurrentTheme = "Futuristic";
            }
            // Flipped, not set, so returning to the original theme before leaving cancels the
            // rebuild.
            this.IsThemeChanged = !this.IsThemeChanged;
            GameState.SaveSettings();
        }

        /// <summary>
        /// Maps the toggle index to the stored difficulty value: 0 stores 208, 1 stores 240 and 2
        /// stores 272. These are the values the constructor's switch and the check in Update turn
        /// back into an index.
        /// </summary>
        private void DifficultyTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            MenuItemToggle toggle = (MenuItemToggle)sender;
            // The toggle has three children, so every index it can report matches a case here.
            switch (toggle.SelectedIndex)
            {
                case 0:
                    GameState.GameData.GameDifficulty = 208f;
                    break;
                case 1:
                    GameState.GameData.GameDifficulty = 240f;
                    break;
                case 2:
                    GameState.GameData.GameDifficulty = 272f;
                    break;
            }
            GameState.SaveSettings();
        }

        /// <summary>
        /// Help leaves, and the instructions label and image enter after half a second. Clear
        /// leaves no pad entries, so the panel closes through UpdateTapState, which
        /// IsInstructionsShowing enables.
        /// </summary>
        private void InstructionsTapped(object sender)
        {
            if (this.MyHelpMenu.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            ActionVisible makeHelpLabelInvisible = new ActionVisible(false);
            ActionInterval helpLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence helpLabelSequence = new ActionSequence(helpLabelHide, makeHelpLabelInvisible);
            ActionInterval helpMenuHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeHelpMenuInvisible = new ActionVisible(false);
            ActionSequence helpMenuSequence = new ActionSequence(helpMenuHide, makeHelpMenuInvisible);
            this.MyHelpLabel.Actions.Add(helpLabelSequence);
            this.MyHelpMenu.Actions.Add(helpMenuSequence);
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeInstructionsLabelVisible = new ActionVisible(true);
            ActionInterval instructionsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence instructionsLabelSequence = new ActionSequence(delayAppear, makeInstructionsLabelVisible, instructionsLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeInstructionsImageVisible = new ActionVisible(true);
            ActionInterval instructionsImageShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
            ActionSequence instructionsImageSequence = new ActionSequence(delayAppear2, makeInstructionsImageVisible, instructionsImageShow);
            this.MyInstructionsLabel.Actions.Add(instructionsLabelSequence);
            this.MyInstructionsImage.Actions.Add(instructionsImageSequence);

            // Set at once; UpdateTapState still waits for the instructions image to finish moving.
            this.IsInstructionsShowing = true;

            XBoxMenuManager.Clear();
        }

        /// <summary>
        /// Shows an alert with a single OK button for the active player and stays on the help
        /// panel. Unlike the other buttons, it plays no click and has no animation guard.
        /// </summary>
        private void MoreGamesTapped(object sender)
        {
            List<string> buttons = new List<string>();

            buttons.Add("OK");
            // BeginShowMessageBox returns at once. With a null callback and state, the chosen
            // button is never read.
            Microsoft.Xna.Framework.GamerServices.Guide.BeginShowMessageBox(Director.PlayerIndex,
                                                                            "Coming Soon!",
                                                                            "More exciting games from us are coming in the following days so stay tuned! :)",
                                                                            buttons,
                                                                            0,
                                                                            Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Alert,
                                                                            null,
                                                                            null);
        }

        /// <summary>
        /// Reverses HelpTapped. The help panel leaves, the logo and ball move down by half the
        /// height, and the main menu slides back to zero. Focus returns to Help, and the Back hint
        /// is hidden.
        /// </summary>
        private void HelpBackTapped(object sender)
        {
            if (this.MyHelpMenu.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Hide the help menu scene
            ActionVisible makeHelpLabelInvisible = new ActionVisible(false);
            ActionInterval helpLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence helpLabelSequence = new ActionSequence(helpLabelHide, makeHelpLabelInvisible);
            ActionInterval helpMenuHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeHelpMenuInvisible = new ActionVisible(false);
            ActionSequence helpMenuSequence = new ActionSequence(helpMenuHide, makeHelpMenuInvisible);
            this.MyHelpLabel.Actions.Add(helpLabelSequence);
            this.MyHelpMenu.Actions.Add(helpMenuSequence);

            //Bring back the logo and main menu
            ActionInterval logoMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible logoMakeVisible = new ActionVisible(true);
            ActionInterval logoMoveIn = new ActionEaseSineOut(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence logoSequence = new ActionSequence(logoMoveInDelay, logoMakeVisible, logoMoveIn);
            this.MyMenuLogo.Actions.Add(logoSequence);

            //Bring back the ball
            ActionInterval ballMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible ballMakeVisible = new ActionVisible(true);
            ActionInterval ballMoveIn = new ActionEaseSineOut(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence ballSequence = new ActionSequence(ballMoveInDelay, ballMakeVisible, ballMoveIn);
            this.MyMenuBall.Actions.Add(ballSequence);

            ActionInterval menuMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible menuMakeVisible = new ActionVisible(true);
            ActionInterval menuMoveIn = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), Vector2.Zero));
            ActionSequence menuSequence = new ActionSequence(menuMoveInDelay, menuMakeVisible, menuMoveIn);
            this.MyMainMenuLayer.Actions.Add(menuSequence);

            // Update Xbox menu system
            XBoxMenuManager.Clear();
            XBoxMenuManager.MenuItems.Add(MyPlayButton, new XBoxMenuItem(MyPlayButton, MyOptionsButton, MyHelpButton, MyOptionsButton, null));
            XBoxMenuManager.MenuItems.Add(MyOptionsButton, new XBoxMenuItem(MyOptionsButton, MyHelpButton, MyHelpButton, null, MyPlayButton));
            XBoxMenuManager.MenuItems.Add(MyHelpButton, new XBoxMenuItem(MyHelpButton, MyOptionsButton, MyOptionsButton, null, MyPlayButton));
            // Focus returns to Help, the button that opened this panel.
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyHelpButton];
            this.MyBackText.Visible = false;
        }

        /// <summary>
        /// Runs at the end of the theme fade. The new MenuScene loads every image with the theme
        /// name ThemeTapped saved.
        /// </summary>
        private void ThemeChangeFadeInFinished(object sender)
        {
            Director.ReplaceScene(typeof(MenuScene));
        }
        /// <summary>
        /// UpdateTapState calls this once the instructions image has stopped moving. It reverses
        /// InstructionsTapped and returns focus to Instructions.
        /// </summary>
        private void InstructionsBackTapped()
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            ActionVisible makeInstructionsLabelInvisible = new ActionVisible(false);
            ActionInterval instructionsLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence instructionsLabelSequence = new ActionSequence(instructionsLabelHide, makeInstructionsLabelInvisible);
            ActionInterval instructionsImageHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeInstructionsImageInvisible = new ActionVisible(false);
            ActionSequence instructionsImageSequence = new ActionSequence(instructionsImageHide, makeInstructionsImageInvisible);
            this.MyInstructionsLabel.Actions.Add(instructionsLabelSequence);
            this.MyInstructionsImage.Actions.Add(instructionsImageSequence);
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeHelpLabelVisible = new ActionVisible(true);
            ActionInterval helpLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence helpLabelSequence = new ActionSequence(delayAppear, makeHelpLabelVisible, helpLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeHelpMenuVisible = new ActionVisible(true);
            ActionInterval helpMenuShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
            ActionSequence helpMenuSequence = new ActionSequence(delayAppear2, makeHelpMenuVisible, helpMenuShow);
            this.MyHelpLabel.Actions.Add(helpLabelSequence);
            this.MyHelpMenu.Actions.Add(helpMenuSequence);

            this.IsInstructionsShowing = false;

            // Update Xbox menu system
            XBoxMenuManager.Clear();
            XBoxMenuManager.MenuItems.Add(MyInstructionsButton, new XBoxMenuItem(MyInstructionsButton, null, null, MyHelpBackButton, MyMoreGamesButton));
            XBoxMenuManager.MenuItems.Add(MyMoreGamesButton, new XBoxMenuItem(MyMoreGamesButton, null, null, MyInstructionsButton, MyHelpBackButton));
            XBoxMenuManager.MenuItems.Add(MyHelpBackButton, new XBoxMenuItem(MyHelpBackButton, null, null, MyMoreGamesButton, MyInstructionsButton));
            // Back is the back item again, so the help panel keeps its one-press exit.
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyInstructionsButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyHelpBackButton];
        }
        #endregion

        #region Play Scene Methods
        /// <summary>
        /// The click plays before the enabled check, so a dimmed button still clicks. Only the
        /// current pack's counter changes. The button dims when the level reaches the highest
        /// unlocked or the pack's total. With HighestLevel 5 and CurrentLevel 4, one press makes it
        /// 5, shows "05" and dims the button.
        /// </summary>
        private void IncreaseLevelNoTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Any opacity other than 255 means disabled, so the level cannot pass the limit
            // checked on the previous accepted tap.
            if (MyIncreaseButton.Opacity != 255)
                return;

            // A LevelPack other than 1, 2 or 3 matches no case, yet the decrease button is still
            // lit below.
            switch (GameState.GameData.LevelPack)
            {
                case 1:
                    GameState.GameData.CurrentLevel += 1;
                    MyLevelNoLabel.Text = GameState.GameData.CurrentLevel.ToString("00");
                    // Equality is enough here because each accepted tap adds exactly one and stops
                    // at the first limit reached.
                    if (GameState.GameData.CurrentLevel == GameState.GameData.HighestLevel || GameState.GameData.CurrentLevel == GameState.GameData.TotalLevelCount)
                    {
                        MyIncreaseButton.Opacity = 128;
                    }
                    else
                    {
                        MyIncreaseButton.Opacity = 255;
                    }
                    break;
                case 2:
                    GameState.GameData.CurrentLevel2 += 1;
                    MyLevelNoLabel.Text = GameState.GameData.CurrentLevel2.ToString("00");
                    if (GameState.GameData.CurrentLevel2 == GameState.GameData.HighestLevel2 || GameState.GameData.CurrentLevel2 == GameState.GameData.TotalLevelCount2)
                    {
                        MyIncreaseButton.Opacity = 128;
                    }
                    else
                    {
                        MyIncreaseButton.Opacity = 255;
                    }
                    break;
                case 3:
                    GameState.GameData.CurrentLevel3 += 1;
                    MyLevelNoLabel.Text = GameState.GameData.CurrentLevel3.ToString("00");
                    if (GameState.GameData.CurrentLevel3 == GameState.GameData.HighestLevel3 || GameState.GameData.CurrentLevel3 == GameState.GameData.TotalLevelCount3)
                    {
                        MyIncreaseButton.Opacity = 128;
                    }
                    else
                    {
                        MyIncreaseButton.Opacity = 255;
                    }
                    break;
            }
            // Going up from any level leaves at least one level below it, so decrease is always
            // enabled afterwards.
            MyDecreaseButton.Opacity = 255;
        }

        /// <summary>
        /// Mirrors IncreaseLevelNoTapped. It lowers the current pack's level by one and dims the
        /// decrease button when level 1 is reached: from CurrentLevel 2, one press shows "01" and
        /// dims it. Increase is re-enabled afterwards.
        /// </summary>
        private void DecreaseLevelNoTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // A dimmed decrease button stops the level from going below 1.
            if (MyDecreaseButton.Opacity != 255)
                return;

            switch (GameState.GameData.LevelPack)
            {
                case 1:
                    GameState.GameData.CurrentLevel -= 1;
                    MyLevelNoLabel.Text = GameState.GameData.CurrentLevel.ToString("00");
                    // The floor is always 1 for every pack.
                    if (GameState.GameData.CurrentLevel == 1)
                    {
                        MyDecreaseButton.Opacity = 128;
                    }
                    else
                    {
                        MyDecreaseButton.Opacity = 255;
                    }
                    break;
                case 2:
                    GameState.GameData.CurrentLevel2 -= 1;
                    MyLevelNoLabel.Text = GameState.GameData.CurrentLevel2.ToString("00");
                    if (GameState.GameData.CurrentLevel2 == 1)
                    {
                        MyDecreaseButton.Opacity = 128;
                    }
                    else
                    {
                        MyDecreaseButton.Opacity = 255;
                    }
                    break;
                case 3:
                    GameState.GameData.CurrentLevel3 -= 1;
                    MyLevelNoLabel.Text = GameState.GameData.CurrentLevel3.ToString("00");
                    if (GameState.GameData.CurrentLevel3 == 1)
                    {
                        MyDecreaseButton.Opacity = 128;
                    }
                    else
                    {
                        MyDecreaseButton.Opacity = 255;
                    }
                    break;
            }
            // Going down always leaves the level below the highest unlocked one, so increase is
            // re-enabled.
            MyIncreaseButton.Opacity = 255;
        }

        /// <summary>
        /// GameData already holds the pack and level chosen on this screen; saving happens before
        /// the fade starts. Then the music fades, the screen fades to black, and PlayFadeInFinished
        /// starts GameScene.
        /// </summary>
        private void StartTapped(object sender)
        {
            // The save runs first, before any sound or animation for this tap is started.
            GameState.SaveSettings();
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // The same music fade as in PlayTapped, so the menu song stops as the screen goes
            // black.
            if (GameState.GameData.PlayMusic && Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
            {
                this.MyFadeInMusicMethod = new ScheduledMethodDelegate(FadeInMusic);
                ScheduledMethods.Add(this.MyFadeInMusicMethod);
            }

            //Fade out the main menu
            this.Children.Remove(this.MyColorLayer);
            this.Children.Add(this.MyColorLayer);
            this.MyColorLayer.Visible = true;
            ActionFadeIn fadeIn = new ActionFadeIn(TimeSpan.FromSeconds(0.5));
            ActionInterval delay = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionCallMethod playFadeInFinished = new ActionCallMethod(PlayFadeInFinished);
            ActionSequence fadeInSequence = new ActionSequence(fadeIn, delay, playFadeInFinished);
            this.MyColorLayer.Actions.Add(fadeInSequence);

            // No guard checks for running actions here; clearing the entries is what keeps further
            // taps from reaching any button during the fade.
            XBoxMenuManager.Clear();
        }
        /// <summary>
        /// Returns from the level number screen to the level pack screen. The play label and layer
        /// leave, and the pack label and layer enter after half a second. Focus goes back to
        /// Beginning.
        /// </summary>
        private void PlayBackTapped(object sender)
        {
            if (this.MyPlayLayer.Actions.Count > 0)
                return;

            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Hide the play label
            ActionInterval hidePlayLabel = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionVisible hidePlayLabelVisible = new ActionVisible(false);
            ActionSequence hidePlayLabelSequence = new ActionSequence(hidePlayLabel, hidePlayLabelVisible);
            this.MyPlayLabel.Actions.Add(hidePlayLabelSequence);

            // Hide the play scene
            ActionInterval hidePlayMenu = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0f, Director.Game.GraphicsDevice.Viewport.Height * 1.5f)));
            ActionVisible visiblePlayMenu = new ActionVisible(false);
            ActionSequence hidePlayMenuSequence = new ActionSequence(hidePlayMenu, visiblePlayMenu);
            this.MyPlayLayer.Actions.Add(hidePlayMenuSequence);

            // Bring in Level Select menu
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeLevelSelectLabelVisible = new ActionVisible(true);
            ActionInterval levelSelectLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence levelSelectLabelSequence = new ActionSequence(delayAppear, makeLevelSelectLabelVisible, levelSelectLabelShow);
            // The pack buttons keep the opacity PlayTapped gave them, since locked packs can only
            // unlock during play, after the menu has been left.
            this.MyLevelPackLabel.Actions.Add(levelSelectLabelSequence);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeLevelSelectLayerVisible = new ActionVisible(true);
            ActionInterval levelSelectLayerShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0.0f, 70.0f)));
            ActionSequence levelLayerSequence = new ActionSequence(delayAppear2, makeLevelSelectLayerVisible, levelSelectLayerShow);
            this.MyLevelPackLayer.Actions.Add(levelLayerSequence);

            // Update Xbox System
            XBoxMenuManager.Clear();
            XBoxMenuManager.MenuItems.Add(MyBeginningButton, new XBoxMenuItem(MyBeginningButton, null, null, MyLevelPackBackButton, MyEvolutionButton));
            XBoxMenuManager.MenuItems.Add(MyEvolutionButton, new XBoxMenuItem(MyEvolutionButton, null, null, MyBeginningButton, MyExperienceButton));
            XBoxMenuManager.MenuItems.Add(MyExperienceButton, new XBoxMenuItem(MyExperienceButton, null, null, MyEvolutionButton, MyLevelPackBackButton));
            XBoxMenuManager.MenuItems.Add(MyLevelPackBackButton, new XBoxMenuItem(MyLevelPackBackButton, null, null, MyExperienceButton, MyBeginningButton));
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyBeginningButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyLevelPackBackButton];
        }

        /// <summary>
        /// Runs after the half-second fade and half-second hold on the black layer.
        /// </summary>
        private void PlayFadeInFinished(object sender)
        {
            Director.ReplaceScene(typeof(GameScene));
        }
        #endregion

        #region Level Pack Scene Methods
        /// <summary>
        /// Selects pack 1 with no opacity check, since this button is never dimmed. Then it opens
        /// the level number screen with focus on Start.
        /// </summary>
        private void LevelPackBeginningTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Set before ShowLevelNoMenu, which reads LevelPack to choose which counters to show.
            GameState.GameData.LevelPack = 1;
            ShowLevelNoMenu();

            // Update Xbox System
            XBoxMenuManager.Clear();
            // The arrows name each other in their first two slots. Through the last two slots,
            // Decrease, Start and Back form a ring, and Increase shares Decrease's links to Back
            // and Start.
            XBoxMenuManager.MenuItems.Add(MyDecreaseButton, new XBoxMenuItem(MyDecreaseButton, MyIncreaseButton, MyIncreaseButton, MyPlayBackButton, MyStartButton));
            XBoxMenuManager.MenuItems.Add(MyIncreaseButton, new XBoxMenuItem(MyIncreaseButton, MyDecreaseButton, MyDecreaseButton, MyPlayBackButton, MyStartButton));
            XBoxMenuManager.MenuItems.Add(MyStartButton, new XBoxMenuItem(MyStartButton, null, null, MyDecreaseButton, MyPlayBackButton));
            XBoxMenuManager.MenuItems.Add(MyPlayBackButton, new XBoxMenuItem(MyPlayBackButton, null, null, MyStartButton, MyDecreaseButton));
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyStartButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyPlayBackButton];
        }

        /// <summary>
        /// Ignored while dimmed. For pack 2, a HighestLevel2 of 1 leaves no level to choose, so the
        /// screen fades to black and the game starts. Otherwise the level number screen opens with
        /// focus on Start.
        /// </summary>
        private void LevelPackEvolutionTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // A dimmed button still clicks, because the sound plays before this check.
            if (this.MyEvolutionButton.Opacity == 128)
                return;
            GameState.GameData.LevelPack = 2;
            // Same first-start rule as PlayTapped, applied to the pack's own highest level.
            if (GameState.GameData.HighestLevel2 == 1)
            {
                if (GameState.GameData.PlayMusic && Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
                {
                    this.MyFadeInMusicMethod = new ScheduledMethodDelegate(FadeInMusic);
                    ScheduledMethods.Add(this.MyFadeInMusicMethod);
                }

                //Fade out the main menu
                this.Children.Remove(this.MyColorLayer);
                this.Children.Add(this.MyColorLayer);
                this.MyColorLayer.Visible = true;
                ActionFadeIn fadeIn = new ActionFadeIn(TimeSpan.FromSeconds(0.5));
                ActionInterval delay = new ActionInterval(TimeSpan.FromSeconds(0.5));
                ActionCallMethod playFadeInFinished = new ActionCallMethod(PlayFadeInFinished);
                ActionSequence fadeInSequence = new ActionSequence(fadeIn, delay, playFadeInFinished);
                this.MyColorLayer.Actions.Add(fadeInSequence);
                XBoxMenuManager.Clear();
            }
            else
            {
                // From here ShowLevelNoMenu uses the CurrentLevel2, HighestLevel2 and
                // TotalLevelCount2 counters.
                ShowLevelNoMenu();

                // Update Xbox System
                XBoxMenuManager.Clear();
                XBoxMenuManager.MenuItems.Add(MyDecreaseButton, new XBoxMenuItem(MyDecreaseButton, MyIncreaseButton, MyIncreaseButton, MyPlayBackButton, MyStartButton));
                XBoxMenuManager.MenuItems.Add(MyIncreaseButton, new XBoxMenuItem(MyIncreaseButton, MyDecreaseButton, MyDecreaseButton, MyPlayBackButton, MyStartButton));
                XBoxMenuManager.MenuItems.Add(MyStartButton, new XBoxMenuItem(MyStartButton, null, null, MyDecreaseButton, MyPlayBackButton));
                XBoxMenuManager.MenuItems.Add(MyPlayBackButton, new XBoxMenuItem(MyPlayBackButton, null, null, MyStartButton, MyDecreaseButton));
                XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyStartButton];
                XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyPlayBackButton];
            }
        }

        /// <summary>
        /// Same flow as LevelPackEvolutionTapped, for pack 3 and its CurrentLevel3, HighestLevel3
        /// and TotalLevelCount3 counters.
        /// </summary>
        private void LevelPackExperienceTapped(object sender)
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            if (this.MyExperienceButton.Opacity == 128)
                return;
            GameState.GameData.LevelPack = 3;
            // A HighestLevel3 of 1 leaves no level to choose, so the game starts without the level
            // number screen.
            if (GameState.GameData.HighestLevel3 == 1)
            {
                if (GameState.GameData.PlayMusic && Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
                {
                    this.MyFadeInMusicMethod = new ScheduledMethodDelegate(FadeInMusic);
                    ScheduledMethods.Add(this.MyFadeInMusicMethod);
                }

                //Fade out the main menu
                this.Children.Remove(this.MyColorLayer);
                this.Children.Add(this.MyColorLayer);
                this.MyColorLayer.Visible = true;
                ActionFadeIn fadeIn = new ActionFadeIn(TimeSpan.FromSeconds(0.5));
                ActionInterval delay = new ActionInterval(TimeSpan.FromSeconds(0.5));
                ActionCallMethod playFadeInFinished = new ActionCallMethod(PlayFadeInFinished);
                ActionSequence fadeInSequence = new ActionSequence(fadeIn, delay, playFadeInFinished);
                this.MyColorLayer.Actions.Add(fadeInSequence);
                XBoxMenuManager.Clear();
            }
            else
            {
                ShowLevelNoMenu();

                // Update Xbox System
                XBoxMenuManager.Clear();
                XBoxMenuManager.MenuItems.Add(MyDecreaseButton, new XBoxMenuItem(MyDecreaseButton, MyIncreaseButton, MyIncreaseButton, MyPlayBackButton, MyStartButton));
                XBoxMenuManager.MenuItems.Add(MyIncreaseButton, new XBoxMenuItem(MyIncreaseButton, MyDecreaseButton, MyDecreaseButton, MyPlayBackButton, MyStartButton));
                XBoxMenuManager.MenuItems.Add(MyStartButton, new XBoxMenuItem(MyStartButton, null, null, MyDecreaseButton, MyPlayBackButton));
                XBoxMenuManager.MenuItems.Add(MyPlayBackButton, new XBoxMenuItem(MyPlayBackButton, null, null, MyStartButton, MyDecreaseButton));
                XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyStartButton];
                XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyPlayBackButton];
                this.MyBackText.Visible = true;
            }
        }

        /// <summary>
        /// Reverses PlayTapped. The pack panel leaves, the logo and ball move down by half the
        /// height, and the main menu slides back to zero with focus on Play.
        /// </summary>
        private void LevelPackBackTapped(object sender)
        {
            if (this.MyLevelPackLayer.Actions.Count > 0)
                return;
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            // Hide the level pack scene
            ActionInterval hideLevelPackLabel = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionVisible visibleLevelPackLabel = new ActionVisible(false);
            ActionSequence hideLevelPackLabelSequence = new ActionSequence(hideLevelPackLabel, visibleLevelPackLabel);
            this.MyLevelPackLabel.Actions.Add(hideLevelPackLabelSequence);

            ActionInterval hideLevelPackLayer = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0.0f, Director.Game.GraphicsDevice.Viewport.Height * 1.5f)));
            ActionVisible hideLevelPackLayerVisible = new ActionVisible(false);
            ActionSequence hideLevelPackLayerSequence = new ActionSequence(hideLevelPackLayer, hideLevelPackLayerVisible);
            this.MyLevelPackLayer.Actions.Add(hideLevelPackLayerSequence);

            //Bring back the logo and main menu
            ActionInterval logoMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible logoMakeVisible = new ActionVisible(true);
            ActionInterval logoMoveIn = new ActionEaseSineOut(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence logoSequence = new ActionSequence(logoMoveInDelay, logoMakeVisible, logoMoveIn);
            // The logo's move is relative, so it undoes PlayTapped's upward move exactly.
            this.MyMenuLogo.Actions.Add(logoSequence);

            //Bring back the ball
            ActionInterval ballMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible ballMakeVisible = new ActionVisible(true);
            ActionInterval ballMoveIn = new ActionEaseSineOut(new ActionMoveBy(TimeSpan.FromSeconds(0.5), new Vector2(0f, Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence ballSequence = new ActionSequence(ballMoveInDelay, ballMakeVisible, ballMoveIn);
            this.MyMenuBall.Actions.Add(ballSequence);

            ActionInterval menuMoveInDelay = new ActionInterval(TimeSpan.FromSeconds(0.5f));
            ActionVisible menuMakeVisible = new ActionVisible(true);
            ActionInterval menuMoveIn = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), Vector2.Zero));
            ActionSequence menuSequence = new ActionSequence(menuMoveInDelay, menuMakeVisible, menuMoveIn);
            this.MyMainMenuLayer.Actions.Add(menuSequence);

            // Update Xbox menu system
            XBoxMenuManager.Clear();
            XBoxMenuManager.MenuItems.Add(MyPlayButton, new XBoxMenuItem(MyPlayButton, MyOptionsButton, MyHelpButton, MyOptionsButton, null));
            XBoxMenuManager.MenuItems.Add(MyOptionsButton, new XBoxMenuItem(MyOptionsButton, MyHelpButton, MyHelpButton, null, MyPlayButton));
            XBoxMenuManager.MenuItems.Add(MyHelpButton, new XBoxMenuItem(MyHelpButton, MyOptionsButton, MyOptionsButton, null, MyPlayButton));
            // Focus returns to Play, the button that opened the pack screen.
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyPlayButton];
            this.MyBackText.Visible = false;
        }
        /// <summary>
        /// Hides the pack panel, clamps and shows the current pack's level, sets which arrows are
        /// enabled, then brings in the play label and layer after half a second. Every caller sets
        /// LevelPack first.
        /// </summary>
        private void ShowLevelNoMenu()
        {
            // Hide the level pack scene
            ActionInterval hideLevelPackLabel = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionVisible visibleLevelPackLabel = new ActionVisible(false);
            ActionSequence hideLevelPackLabelSequence = new ActionSequence(hideLevelPackLabel, visibleLevelPackLabel);
            this.MyLevelPackLabel.Actions.Add(hideLevelPackLabelSequence);

            ActionInterval hideLevelPackLayer = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0.0f, Director.Game.GraphicsDevice.Viewport.Height * 1.5f)));
            ActionVisible hideLevelPackLayerVisible = new ActionVisible(false);
            ActionSequence hideLevelPackLayerSequence = new ActionSequence(hideLevelPackLayer, hideLevelPackLayerVisible);
            this.MyLevelPackLayer.Actions.Add(hideLevelPackLayerSequence);

            // Each case uses its own pack's current, highest and total counters; the three
            // branches differ only in those counters.
            switch (GameState.GameData.LevelPack)
            {
                case 1:
                    // A stored level above the pack's total is pulled down to the total before it
                    // is shown.
                    if (GameState.GameData.CurrentLevel > GameState.GameData.TotalLevelCount)
                    {
                        GameState.GameData.CurrentLevel = GameState.GameData.TotalLevelCount;
                    }
                    this.MyLevelNoLabel.Text = GameState.GameData.CurrentLevel.ToString("00");
                    // At level 1, decrease is dimmed and increase is lit without checking the
                    // highest level. PlayTapped reaches this screen only when HighestLevel is not
                    // 1, and the Evolution and Experience handlers only when their pack's highest
                    // level is not 1.
                    if (GameState.GameData.CurrentLevel == 1)
                    {
                        this.MyIncreaseButton.Opacity = 255;
                        this.MyDecreaseButton.Opacity = 128;
                    }
                    else if (GameState.GameData.CurrentLevel >= GameState.GameData.HighestLevel || GameState.GameData.CurrentLevel >= GameState.GameData.TotalLevelCount)
                    {
                        // Greater-or-equal also catches a stored level already past the highest
                        // unlocked one, dimming increase instead of letting it climb further.
                        this.MyIncreaseButton.Opacity = 128;
                        this.MyDecreaseButton.Opacity = 255;
                    }
                    else
                    {
                        this.MyIncreaseButton.Opacity = 255;
                        this.MyDecreaseButton.Opacity = 255;
                    }
                    break;
                case 2:
                    if (GameState.GameData.CurrentLevel2 > GameState.GameData.TotalLevelCount2)
                    {
                        GameState.GameData.CurrentLevel2 = GameState.GameData.TotalLevelCount2;
                    }
                    this.MyLevelNoLabel.Text = GameState.GameData.CurrentLevel2.ToString("00");
                    if (GameState.GameData.CurrentLevel2 == 1)
                    {
                        this.MyIncreaseButton.Opacity = 255;
                        this.MyDecreaseButton.Opacity = 128;
                    }
                    else if (GameState.GameData.CurrentLevel2 >= GameState.GameData.HighestLevel2 || GameState.GameData.CurrentLevel2 >= GameState.GameData.TotalLevelCount2)
                    {
                        this.MyIncreaseButton.Opacity = 128;
                        this.MyDecreaseButton.Opacity = 255;
                    }
                    else
                    {
                        this.MyIncreaseButton.Opacity = 255;
                        this.MyDecreaseButton.Opacity = 255;
                    }
                    break;
                case 3:
                    if (GameState.GameData.CurrentLevel3 > GameState.GameData.TotalLevelCount3)
                    {
                        GameState.GameData.CurrentLevel3 = GameState.GameData.TotalLevelCount3;
                    }
                    this.MyLevelNoLabel.Text = GameState.GameData.CurrentLevel3.ToString("00");
                    if (GameState.GameData.CurrentLevel3 == 1)
                    {
                        this.MyIncreaseButton.Opacity = 255;
                        this.MyDecreaseButton.Opacity = 128;
                    }
                    else if (GameState.GameData.CurrentLevel3 >= GameState.GameData.HighestLevel3 || GameState.GameData.CurrentLevel3 >= GameState.GameData.TotalLevelCount3)
                    {
                        this.MyIncreaseButton.Opacity = 128;
                        this.MyDecreaseButton.Opacity = 255;
                    }
                    else
                    {
                        this.MyIncreaseButton.Opacity = 255;
                        this.MyDecreaseButton.Opacity = 255;
                    }
                    break;
            }
            // Bring in level menu
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeMenuLabelVisible = new ActionVisible(true);
            ActionInterval menuLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence menuLabelSequence = new ActionSequence(delayAppear, makeMenuLabelVisible, menuLabelShow);
            // The play label gets the same delay-show-slide sequence as the other panel labels.
            this.MyPlayLabel.Actions.Add(menuLabelSequence);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makePlayLayerVisible = new ActionVisible(true);
            // The play layer stops at the settings label's height plus 10.
            ActionInterval playLayerShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(0, this.MySettingsLabel.Size.Y + 10)));
            ActionSequence levelLayerSequence = new ActionSequence(delayAppear2, makePlayLayerVisible, playLayerShow);
            this.MyPlayLayer.Actions.Add(levelLayerSequence);
        }
        #endregion

        /// <summary>
        /// Called every frame while scheduled. It lowers the volume by twice the frame's seconds,
        /// then stops the song once the next step would reach zero. At 60 frames a second each step
        /// is about 0.033, so from 1.0 it takes about 30 frames, roughly half a second, matching
        /// the fade to black.
        /// </summary>
        private void FadeInMusic(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The remaining volume is compared with this frame's step, so it never goes below
            // zero.
            if (Microsoft.Xna.Framework.Media.MediaPlayer.Volume > 2.0f * (float)gameTime.ElapsedGameTime.TotalSeconds)
            {
                Microsoft.Xna.Framework.Media.MediaPlayer.Volume -= 2.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                // The song stops before Volume goes back to 1, so the reset is not heard.
                Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
                Microsoft.Xna.Framework.Media.MediaPlayer.Volume = 1.0f;
                // The method removes its own delegate and clears the field, which ends the
                // schedule.
                ScheduledMethods.Remove(this.MyFadeInMusicMethod);
                this.MyFadeInMusicMethod = null;
            }
        }

        /// <summary>
        /// UpdateTapState calls this once the statistics text has stopped moving. It reverses
        /// StatisticsTapped and returns focus to Statistics.
        /// </summary>
        private void StatisticsBackTapped()
        {
            if (GameState.GameData.PlaySound)
            {
                this.MyMenuClick.Play();
            }
            ActionVisible makeStatisticsLabelInvisible = new ActionVisible(false);
            ActionInterval statisticsLabelHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, -Director.Game.GraphicsDevice.Viewport.Height / 2)));
            ActionSequence statisticsLabelSequence = new ActionSequence(statisticsLabelHide, makeStatisticsLabelInvisible);
            ActionInterval statisticsTextHide = new ActionEaseSineIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 3 / 2)));
            ActionVisible makeStatisticsTextInvisible = new ActionVisible(false);
            ActionSequence statisticsTextSequence = new ActionSequence(statisticsTextHide, makeStatisticsTextInvisible);
            this.MyStatisticsLabel.Actions.Add(statisticsLabelSequence);
            this.MyStatisticsText.Actions.Add(statisticsTextSequence);
            ActionInterval delayAppear = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeOptionsLabelVisible = new ActionVisible(true);
            ActionInterval optionsLabelShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 8)));
            ActionSequence optionsLabelSequence = new ActionSequence(delayAppear, makeOptionsLabelVisible, optionsLabelShow);
            ActionInterval delayAppear2 = new ActionInterval(TimeSpan.FromSeconds(0.5));
            ActionVisible makeOptionsMenuVisible = new ActionVisible(true);
            ActionInterval optionsMenuShow = new ActionEaseSineOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height * 5 / 8)));
            ActionSequence optionsMenuSequence = new ActionSequence(delayAppear2, makeOptionsMenuVisible, optionsMenuShow);
            this.MyOptionsLabel.Actions.Add(optionsLabelSequence);
            this.MyOptionsMenu.Actions.Add(optionsMenuSequence);

            // Cleared as the exit starts, so UpdateTapState stops treating A, B and Back as
            // closing this panel.
            this.IsStatisticsShowing = false;

            XBoxMenuManager.Clear();
            // Update Xbox menu system
            XBoxMenuManager.MenuItems.Add(MySettingsButton, new XBoxMenuItem(MySettingsButton, null, null, MyOptionsBackButton, MyCreditsButton));
            XBoxMenuManager.MenuItems.Add(MyCreditsButton, new XBoxMenuItem(MyCreditsButton, null, null, MySettingsButton, MyStatisticsButton));
            XBoxMenuManager.MenuItems.Add(MyStatisticsButton, new XBoxMenuItem(MyStatisticsButton, null, null, MyCreditsButton, MyOptionsBackButton));
            XBoxMenuManager.MenuItems.Add(MyOptionsBackButton, new XBoxMenuItem(MyOptionsBackButton, null, null, MyStatisticsButton, MySettingsButton));
            // Focus returns to Statistics, and Back is the back item again.
            XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyStatisticsButton];
            XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyOptionsBackButton];
        }

        /// <summary>
        /// Releases the click sound and drops the music delegate. When the game controls the player
        /// and a song is active, it stops and disposes that song. The base Dispose runs last.
        /// </summary>
        public override void Dispose()
        {
            if (this.MyMenuClick != null)
            {
                this.MyMenuClick.Dispose();
            }
            this.MyFadeInMusicMethod = null;
            // The song is disposed only when the game controls the player; if the player's own
            // music is active, it is left alone.
            if (Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong != null && Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
            {
                Microsoft.Xna.Framework.Media.Song music = Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong;
                Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
                music.Dispose();
            }
            base.Dispose();
        }
    }
}
