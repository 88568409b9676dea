using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BrateNex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrateNex.Tests
{
    public class Form3Tests : IDisposable
    {
        private readonly string ini = Path.GetTempFileName();
        private Form3 form;

        public Form3Tests()
        {
            BrateNexForm1.iniFile = new IniFile(ini);
        }

        public void Dispose()
        {
            if (form != null)
                form.Close();
            File.Delete(ini);
        }

        private void Open(string settings)
        {
            File.WriteAllText(ini, settings);
            form = new Form3();
            form.Show();
        }

        private T Find<T>(string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        private void Click(string name)
        {
            Control control = Find<Control>(name);
            if (control is RadioButton)
                ((RadioButton)control).PerformClick();
            else
                ((Button)control).PerformClick();
        }

        private string Setting(string key, string section)
        {
            return new IniFile(ini).Read(key, section);
        }

        /// <summary>
        /// Clicks Save and gives the text of the message box it shows, which is closed, or null.
        /// </summary>
        private string SaveExpectingMessage()
        {
            string text = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        FieldInfo field = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (field != null)
                        {
                            timer.Stop();
                            text = (string)field.GetValue(open);
                            open.Close();
                            return;
                        }
                    }
                };
                timer.Start();
                Click("btSave");
            }
            return text;
        }

        [Fact]
        public void StartShowsFiveTabsWithIconsAndWritesDefaultForLockKey()
        {
            Open("");
            TabControl tabs = Find<TabControl>("tabControl1");
            Assert.Equal(5, tabs.TabCount);
            Assert.Equal(5, tabs.ImageList.Images.Count);
            Assert.Equal(new Size(16, 16), tabs.ImageList.ImageSize);
            Assert.True(Find<RadioButton>("tab1radioButton1").Checked);
            Assert.Equal(new[] { "[Key_Lock]", "Function=1" }, File.ReadAllLines(ini));
        }

        [Fact]
        public void ChoosingATabShowsThatKeysSavedFunction()
        {
            Open("[Key_Menu]\nFunction=3\nAssignment1=0x12\nAssignment2=0x1B\n[Key_Win]\nFunction=2\n[Key_F1]\nFunction=4\nRunApplication=/usr/bin/app\n");
            TabControl tabs = Find<TabControl>("tabControl1");
            tabs.SelectedIndex = 1;
            Assert.True(Find<RadioButton>("tab2radioButton3").Checked);
            Assert.Equal("ALT", Find<ComboBox>("tab2comboBox1").Text);
            Assert.Equal("ESCAPE", Find<ComboBox>("tab2comboBox2").Text);
            tabs.SelectedIndex = 2;
            Assert.True(Find<RadioButton>("tab3radioButton2").Checked);
            tabs.SelectedIndex = 3;
            Assert.True(Find<RadioButton>("tab4radioButton4").Checked);
            Assert.Equal("/usr/bin/app", Find<TextBox>("tab4textBox1").Text);
        }

        [Fact]
        public void SaveWritesDisableAndDefaultToTheOpenTabsSection()
        {
            Open("");
            Find<TabControl>("tabControl1").SelectedIndex = 4;
            Click("tab5radioButton2");
            Click("btSave");
            Assert.Equal("2", Setting("Function", "Key_F2"));
            Click("tab5radioButton1");
            Click("btSave");
            Assert.Equal("1", Setting("Function", "Key_F2"));
            Assert.Equal("1", Setting("Function", "Key_Lock"));
        }

        [Fact]
        public void SaveWritesAnAssignment()
        {
            Open("");
            Click("tab1radioButton3");
            Find<ComboBox>("tab1comboBox1").SelectedValue = "0x11";
            Find<ComboBox>("tab1comboBox2").SelectedValue = "0x74";
            Click("btSave");
            Assert.Equal("3", Setting("Function", "Key_Lock"));
            Assert.Equal("0x11", Setting("Assignment1", "Key_Lock"));
            Assert.Equal("0x74", Setting("Assignment2", "Key_Lock"));
        }

        [Fact]
        public void SaveWritesRunApplicationWithAnExistingFile()
        {
            Open("");
            Click("tab1radioButton4");
            Find<TextBox>("tab1textBox1").Text = ini;
            Click("btSave");
            Assert.Equal("4", Setting("Function", "Key_Lock"));
            Assert.Equal(ini, Setting("RunApplication", "Key_Lock"));
        }

        [Fact]
        public void SaveRefusesMissingValuesAndWritesNothing()
        {
            Open("");
            string before = File.ReadAllText(ini);
            Click("tab1radioButton3");
            Assert.Equal("Minimum one value must be selected!", SaveExpectingMessage());
            Click("tab1radioButton4");
            Assert.Equal("Select an application!", SaveExpectingMessage());
            Find<TextBox>("tab1textBox1").Text = ini + ".missing";
            Assert.Equal("File does not exist!", SaveExpectingMessage());
            Assert.Equal(before, File.ReadAllText(ini));
        }

        [Fact]
        public void ClickingARadioButtonClearsTheFieldsThatDoNotBelongToIt()
        {
            Open("");
            ComboBox modifier = Find<ComboBox>("tab1comboBox1");
            ComboBox key = Find<ComboBox>("tab1comboBox2");
            TextBox path = Find<TextBox>("tab1textBox1");
            modifier.SelectedValue = "0x12";
            key.SelectedValue = "0x70";
            path.Text = "/usr/bin/app";
            Click("tab1radioButton3");
            Assert.Equal("", path.Text);
            Assert.Equal("0x12", modifier.SelectedValue);
            path.Text = "/usr/bin/app";
            Click("tab1radioButton4");
            Assert.Equal("0", modifier.SelectedValue);
            Assert.Equal("0", key.SelectedValue);
            Assert.Equal("/usr/bin/app", path.Text);
            key.SelectedValue = "0x70";
            Click("tab1radioButton2");
            Assert.Equal("0", key.SelectedValue);
            Assert.Equal("", path.Text);
        }
    }
}
