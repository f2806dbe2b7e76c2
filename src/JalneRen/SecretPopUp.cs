/*
 * Developer panel drawn with Unity's immediate-mode GUI while this component exists. Its buttons
 * reset progress, grant coins, unlock skins and cannons, and toggle gameplay and display flags
 * held on Core, each confirming through a message bar entry. The constructor uses reflection to
 * list Theme's public fields and read the same-named fields from the theme manager as hex colour
 * strings, which OnGUI shows as editable text fields; edits are written into colors. Close
 * destroys the component, and OnDestroy detaches the colour helper.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Reflection;


namespace JalneRen
{
    public class SecretPopUp : MonoBehaviour
    {
        /// <summary>
        /// Parallel arrays: colorNames[i] is the name of Theme's i-th public field, and colors[i]
        /// is that field's current hex value on the theme manager, or null when the manager has no
        /// field of that name.
        /// </summary>
        public string[] colorNames;
        public string[] colors;

        private ColorInputHelper _helper;

        private static FDebugFrameRateGraph _fpsGraph;

        public SecretPopUp() //constructor
        {
            // Only used to enumerate field names through reflection; none of its values are read.
            Theme theme = new Theme();
            Type t = theme.GetType();
            // Type.GetFields with no binding flags returns public fields only, both instance and
            // static.
            FieldInfo[] colorFields = t.GetFields();

            colorNames = new string[colorFields.Length];

            for (int i = 0; i < colorFields.Length; i++)
            {
                colorNames[i] = colorFields[i].Name;
            }

            _helper = new ColorInputHelper(this);

            colors = new string[colorNames.Length];

            for (int i = 0; i < colorNames.Length; i++)
            {
                // The lookup is by name on the theme manager's runtime type; the cast assumes the
                // matched field holds a Color.
                FieldInfo field = ThemeManager.instance.GetType().GetField(colorNames[i]);
                if (field != null)
                {
                    Color c = (Color)field.GetValue(ThemeManager.instance);
                    colors[i] = NMMath.ColorToHex(c);
                }
            }
        }

        public Rect windowRect = new Rect(1, 1, 1, 1);

        Vector2 scrollPosition = Vector2.zero;

        void OnDestroy()
        {
            _helper.RemoveFromContainer();
        }

        /// <summary>
        /// Each data store is reset and then saved. Settings.Reset replaces the singleton, so the
        /// Save right after it and the activeCannon assignment reach the fresh object through the
        /// getter. The new game starts last, after the theme, the cannon and the menu have been
        /// refreshed with the reset data.
        /// </summary>
        void ResetPressed()
        {
            Stats.instance.Reset();
            Stats.instance.Save();

            Settings.instance.Reset();
            Settings.instance.Save();

            OfflineManager.instance.Reset();

            ThemeData.instance.Reset();
            ThemeData.instance.Save();

            CannonData.instance.Reset();
            CannonData.instance.Save();

            ThemeManager.instance.SwitchToTheme("Egypt", true);
            Settings.instance.activeCannon = "Default";
            BallBlastGame.instance.UpdateCannon();

            Menu.instance.Reset();
            Menu.instance.UpdateLabels();
            Menu.instance.UpdateProgress();

            MessageBar.instance.AddMessageToQueue("Reset", "All progress reset", "Message", 1f, 3f);

            BallBlastGame.instance.StartNewGame();
        }

        /// <summary>
        /// Both unlock actions refresh the menu's progress afterwards so the newly unlocked items
        /// show.
        /// </summary>
        void UnlockAllThemesPressed()
        {
            MessageBar.instance.AddMessageToQueue("Unlocked", "All skins unlocked", "Message", 1f, 3f);

            ThemeData.instance.UnlockAllThemes();
            Menu.instance.UpdateProgress();
        }
        void UnlockAllCannonsPressed()
        {
            MessageBar.instance.AddMessageToQueue("Unlocked", "All cannons unlocked", "Message", 1f, 3f);
            CannonData.instance.UnlockAllCannons();
            Menu.instance.UpdateProgress();
        }

        private void OnGUI()
        {
            // Scales all GUI drawing by the display scale; at a scale of 2, the 30-unit space
            // below covers 60 pixels.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Futile.displayScale, Futile.displayScale, 1));

            GUILayout.Space(30);

            GUILayout.Label(Application.productName + " - Version: 1.6 (29)");
            GUILayout.Label("Cohort: " + VoodooSauce.GetPlayerCohort());


            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Close"))
            {
                // Destroy(this) removes only this component, not its GameObject, and OnDestroy
                // runs as part of that.
                Destroy(this);
            }

            if (GUILayout.Button("Reset"))
            {
                ResetPressed();
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(10);
           

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Add coins"))
            {
                // Adds 10000 coins, saves at once, and refreshes the menu's progress and labels.
                Stats.instance.coinsBalance += 10000;
                Stats.instance.Save();

                Menu.instance.UpdateProgress();
                Menu.instance.UpdateLabels();
            }

            if (GUILayout.Button("Record mode"))
            {
                // Record mode is only switched on here; no button in this panel turns it off.
                Core.recordMode = true;
                MessageBar.instance.AddMessageToQueue("Record", "Record mode enabled", "Message", 1f, 3f);
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Extra lives"))
            {
                // ShowHearts(0, 0) is called only on the change from enabled to disabled, before
                // the flag flips.
                if (Core.extraLivesEnabled == true)
                {
                    HeartBar.instance.ShowHearts(0, 0);
                }

                Core.extraLivesEnabled = !Core.extraLivesEnabled;

                if (Core.extraLivesEnabled == true)
                {
                    MessageBar.instance.AddMessageToQueue("Extra lives", "Extra lives enabled", "Message", 1f, 3f);
                }
                else
                {
                    MessageBar.instance.AddMessageToQueue("Extra lives", "Extra lives disabled", "Message", 1f, 3f);
                }
            }

            if (GUILayout.Button("Positive Death"))
            {
                Core.positiveDeath = !Core.positiveDeath;

                if (Core.positiveDeath == true)
                {
                    MessageBar.instance.AddMessageToQueue("Positive Death", "Positive Death enabled", "Message", 1f, 3f);
                }
                else
                {
                    MessageBar.instance.AddMessageToQueue("Positive Death", "Positive Death disabled", "Message", 1f, 3f);
                }
            }

            GUILayout.EndHorizontal();


            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Power-ups"))
            {
                Core.powerUpsEnabled = !Core.powerUpsEnabled;

                if (Core.powerUpsEnabled == true)
                {
                    MessageBar.instance.AddMessageToQueue("Power-ups", "PowerUps enabled", "Message", 1f, 3f);
                }
                else
                {
                    MessageBar.instance.AddMessageToQueue("Power-ups", "PowerUps disabled", "Message", 1f, 3f);
                }
            }

            if (GUILayout.Button("Bosses"))
            {
                Core.bossesEnabled = !Core.bossesEnabled;

                if (Core.bossesEnabled == true)
                {
                    MessageBar.instance.AddMessageToQueue("Bosses", "Bosses enabled", "Message", 1f, 3f);
                }
                else
                {
                    MessageBar.instance.AddMessageToQueue("Bosses", "Bosses disabled", "Message", 1f, 3f);
                }
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Unlock All Skins"))
            {
                UnlockAllThemesPressed();
            }

            if (GUILayout.Button("Unlock All Cannons"))
            {
                UnlockAllCannonsPressed();
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Plain background"))
            {
                Background.instance.SwitchToPlainBackground();
                MessageBar.instance.AddMessageToQueue("Background", "Plain background enabled", "Message", 1f, 3f);
            }
            if (GUILayout.Button("Disable ads"))
            {
                // Ads are only disabled here, with the banner hidden at the same moment; no button
                // in this panel turns them back on.
                Core.adsDisabledFromSecretPopup = true;
                VoodooSauce.HideBanner();
                MessageBar.instance.AddMessageToQueue("Ads", "Disabled", "Message", 0.6f, 1.0f);
            }

            if (GUILayout.Button("Numbers"))
            {
                if (Core.hideBallNumbers == true)
                {
                    Core.hideBallNumbers = false;

                    MessageBar.instance.AddMessageToQueue("Numbers", "Ball numbers are now: ON", "Message", 0.6f, 1.0f);
                }
                else
                {
                    Core.hideBallNumbers = true;
                    MessageBar.instance.AddMessageToQueue("Numbers", "Ball numbers are now: OFF", "Message", 0.6f, 1.0f);
                }

            }

            GUILayout.EndHorizontal();


            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Coin color"))
            {
                if (Core.useSingleColorCoins == true)
                {
                    Core.useSingleColorCoins = false;
                    MessageBar.instance.AddMessageToQueue("Coin color", "Single color coins: OFF", "Message", 0.6f, 1.0f);
                }
                else
                {
                    Core.useSingleColorCoins = true;
                    MessageBar.instance.AddMessageToQueue("Coin color", "Single color coins: ON", "Message", 0.6f, 1.0f);
                }
            }

            if (GUILayout.Button("Coins"))
            {
                if (Core.disableCoins == true)
                {
                    Core.disableCoins = false;
                    MessageBar.instance.AddMessageToQueue("Coins", "Coins are: ON", "Message", 0.6f, 1.0f);
                }
                else
                {
                    Core.disableCoins = true;
                    MessageBar.instance.AddMessageToQueue("Coins", "Coins are: OFF", "Message", 0.6f, 1.0f);
                }
            }

            if (GUILayout.Button("Floaters"))
            {
                if (Core.hideFloaters == true)
                {
                    Core.hideFloaters = false;

                    MessageBar.instance.AddMessageToQueue("Floaters", "Floaters are now: ON", "Message", 0.6f, 1.0f);
                }
                else
                {
                    Core.hideFloaters = true;
                    MessageBar.instance.AddMessageToQueue("Floaters", "Floaters are now: OFF", "Message", 0.6f, 1.0f);
                }

            }

            if (GUILayout.Button("Spikes"))
            {
                if (Core.spikesEnabled == true)
                {
                    Core.spikesEnabled = false;

                    MessageBar.instance.AddMessageToQueue("Spikes", "Spikes are now: OFF", "Message", 0.6f, 1.0f);
                }
                else
                {
                    Core.spikesEnabled = true;
                    MessageBar.instance.AddMessageToQueue("Spikes", "Spikes are now: ON", "Message", 0.6f, 1.0f);
                }

                // Balls are reset after every toggle of spikes, in either direction.
                BallBlastGame.instance.ResetBalls();
            }


            GUILayout.EndHorizontal();

            GUILayout.Label("Colors");

            // Fixed rectangles in the scaled GUI space: a 170×200 viewport at (20, 270) over
            // content 150 wide and 1500 tall, starting at y 220.
            scrollPosition = GUI.BeginScrollView(new Rect(20, 270, 170, 200), scrollPosition, new Rect(0, 220, 150, 1500));

            for (int i = 0; i < colorNames.Length; i++)
            {
                GUILayout.Label(colorNames[i]);
                // Entries are capped at 8 characters and 120 units of width, and the edited text
                // is stored back into colors on every GUI pass.
                colors[i] = GUILayout.TextField(colors[i], 8, GUILayout.MaxWidth(120f));
            }

            GUI.EndScrollView();
        }

    }
}
