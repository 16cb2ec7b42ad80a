/*
 * Checks three program-wide behaviours: remembered radios surviving a save and reload of the
 * settings, every resource property of both assemblies resolving, and the licence check showing a
 * form before it throws. The first test swaps the static KnownRadioInstruments dictionary and
 * calls the non-public LoadSettings by reflection. The last test closes the forms Check opens,
 * using a timer on the same UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;

namespace TaltaTec.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void RememberedRadiosSurviveSaveAndLoad()
        {
            var configuration = new RecorderInstrument.RecorderConfiguration(Protocol.SLAP.InstrumentType.Varcorder) { InstrumentName = "Feeder 7" };
            string base64Config;
            using (var mem = new MemoryStream())
            {
                // The stored value is the BinaryFormatter image of a recorder configuration in
                // Base64, keyed by a 16-character hex string.
                new BinaryFormatter().Serialize(mem, configuration);
                base64Config = Convert.ToBase64String(mem.ToArray());
            }
            RadioInstrument.KnownRadioInstruments = new StringDictionary { { "0013A200408B1234", base64Config } };

            Program.SaveSettings();
            // Clearing the dictionary first means the assertion can only pass if LoadSettings
            // reads the value back from what SaveSettings wrote.
            RadioInstrument.KnownRadioInstruments = null;
            typeof(Program).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            Assert.Equal(base64Config, RadioInstrument.KnownRadioInstruments["0013A200408B1234"]);
        }

        [Fact]
        public void EveryResourceTheProgramAndItsLibraryAskForIsThere()
        {
            // Each Resources.Designer.cs property reads its key from its own .resx (TaltaTec's and TaltaTec.Core's).
            foreach (Assembly assembly in new[] { typeof(Program).Assembly, typeof(TaltaTecInstrument).Assembly })
            {
                // The ResourceManager and Culture properties that every designer class has are
                // skipped; every other property must yield a value.
                foreach (PropertyInfo resource in assembly.GetType("TaltaTec.Properties.Resources").GetProperties(BindingFlags.NonPublic | BindingFlags.Static)
                    .Where(p => p.PropertyType != typeof(System.Resources.ResourceManager) && p.PropertyType != typeof(System.Globalization.CultureInfo)))
                {
                    Assert.True(resource.GetValue(null) != null, assembly.GetName().Name + ": " + resource.Name);
                }
            }
        }

        [Fact]
        public void LicenceCheckTellsTheUserAndRefuses()
        {
            var shown = new List<string>();
            ChartUi.Run(() =>
            {
                using (var closer = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    // The timer fires on the UI thread's message loop while Check still has its
                    // form up; each tick records and closes every open form so Check can go on to
                    // throw.
                    closer.Tick += (sender, args) =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            shown.Add(form.Text);
                            form.Close();
                        }
                    };
                    closer.Start();
                    Assert.Throws<TaltaTecException>(() => TaltaTecLicenser.Check(null));
                }
            });
            Assert.NotEmpty(shown);
        }
    }
}
