using BackEnd;
using BarModule;
using BaseModule;
using ButtonsModule;
using CommonModule;
using LogicProtocol;
using Prism.Modularity;
using Prism.Regions;
using System;
using System.IO;
using System.Windows;
using System.Xml;
using TreeSettingsModule;

namespace GUI
{
    /// <summary>
    /// The program: loads the IC description, starts both modules in the IC window and reads the
    /// chip once the window has rendered.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The IC description: the first argument, else the sample beside the program.
            string path = e.Args.Length > 0 ? e.Args[0] : Path.Combine(AppContext.BaseDirectory, "XMLData", "IQS269A_GUI.xml");
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot load the IC description " + path + ": " + ex.Message, "IC description", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }
            string fullPath = Path.GetFullPath(path);
            ICModel.CurrentIC = new ICModel
            {
                ICDocument = document,
                DeviceName = Path.GetFileName(fullPath).Replace("_GUI.xml", ""),
                XMLDataPath = Path.GetDirectoryName(fullPath) + Path.DirectorySeparatorChar
            };

            // The Bar module's series and one flag per bar over all series in order, which the
            // tree sets after each read; an IC without a Bar module keeps zero series.
            XmlNode barNode = document.SelectSingleNode("/IC/Modules/Bar");
            if (barNode != null)
            {
                BarModel.barModel.AmountOfSeries = barNode.ChildNodes.Count;
                foreach (XmlNode series in barNode.ChildNodes)
                {
                    foreach (XmlNode bar in series.ChildNodes)
                    {
                        BarModel.barModel.BarItemsActive.Add(false);
                    }
                }
            }

            // Device 1 is the connected adapter that every module reads and writes through.
            DeviceDictionary.GetDevDict(1);

            // The modules are started as Prism would; they call nothing on the containers.
            RegionManager regionManager = new RegionManager();
            IModule[] modules = { new ButtonsModule1(regionManager), new TreeSettingsModule1(regionManager) };
            foreach (IModule module in modules)
            {
                module.RegisterTypes(null);
                module.OnInitialized(null);
            }

            ICWindow window = new ICWindow { Title = ICModel.CurrentIC.DeviceName };
            MainWindow = window;
            // The views' Loaded handlers build the tree, the buttons and the tree's workers before
            // the first render, so the first read can run then.
            window.ContentRendered += (sender, args) => ReadButtonPress.ExecuteRead();
            window.Show();

            TreeSettingsModel.treeModel.StartListeningForTreeChange();

            // Write leaves this file after each write; the tree's link loads it back.
            if (File.Exists(ICModel.CurrentIC.XMLDataPath + ICModel.CurrentIC.DeviceName + "_RecentSettings.h"))
            {
                TreeSettingsModel.treeModel.LoadLastSettingsVisibility = Visibility.Visible;
            }
        }
    }
}
