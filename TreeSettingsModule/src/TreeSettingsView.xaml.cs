/*
 * Builds a WPF tree of device settings from the XML description of the current IC and moves those
 * settings to and from the chip. SetupTree walks /IC/Modules/Tree one group, byte and setting at a
 * time. For each setting it creates a control, binds the control to a PropertyModel, and registers
 * one ByteModel per byte in ByteDictionary under that byte's Address attribute. Read, full write
 * and changed-only write each run on their own BackgroundWorker, created on first load. The start
 * methods disable the tree buttons through TreeSettingsModel.treeModel, and the completion
 * handlers enable them again. The edit and pop-up windows are static and are hidden rather than
 * closed, so they can be shown again.
 */
using BackEnd;
using CommonModule;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using TreeSettingsModule.PopUpSettings;

namespace TreeSettingsModule
{
    /// <summary>
    /// Interaction logic for TreeSettingsView.xaml
    /// </summary>
    public partial class TreeSettingsView : UserControl
    {

        public List<CompMultModel> CompMultList = new List<CompMultModel>();
        /// <summary>
        /// Static, so one editing control serves every TreeSettingsView; its DataContext is the
        /// shared CreateTreeModel.createTreeModel instance.
        /// </summary>
        public static CreateTreeView CreateTreeUC = new CreateTreeView { DataContext = CreateTreeModel.createTreeModel };
        /// <summary>
        /// Created once with the class and never really closed: Window_Closing cancels the close
        /// and hides the window, because a WPF window that has been closed cannot be shown again.
        /// </summary>
        public static Window EditTreeWindow = new Window
        {
            Title = "Edit Tree",
            Content = CreateTreeUC
        };

        public static PopUpSettingsView PopUpUC = new PopUpSettingsView();
        /// <summary>
        /// Shared pop-up window. ExpandSettingsButton_Click sizes it from the IC description each
        /// time it opens, and PopUpSettingsWindow_Closing hides it instead of closing it so it can
        /// be reused.
        /// </summary>
        public static Window PopUpSettingsWindow = new Window
        {
            Title = "Settings",
            Content = PopUpUC,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Topmost = false
        };

        /// <summary>
        /// Binds the view to the shared TreeSettingsModel.treeModel and subscribes to three Prism
        /// events, so other modules can rebuild the tree, start a read or start a changed-only
        /// write. The read and write handlers start workers that UserControl_Loaded creates, so
        /// those two events work only after the first Loaded.
        /// </summary>
        public TreeSettingsView()
        {
            InitializeComponent();
            DataContext = TreeSettingsModel.treeModel;

            // Captured on the constructing thread, the UI thread, so worker code can send message
            // boxes back to it. The property is static, so the dispatcher of the most recently
            // constructed view is the one used.
            tree_dispatcher = Dispatcher.CurrentDispatcher;
            CommonModule.EventAg.TreeEventAggregator.GetEvent<PubSubEvent>().Subscribe(SetupTree);
            CommonModule.EventAg.ReadButtonPressAggregator.GetEvent<PubSubEvent>().Subscribe(ReadAllFromChip);
            CommonModule.EventAg.WriteButtonPressAggregator.GetEvent<PubSubEvent>().Subscribe(WriteChangesToChip);
        }

        public static Dispatcher tree_dispatcher
        {
            get;
            set;
        }

        /// <summary>
        /// Set from the Tree node's AutoExpand attribute on each SetupTree. When true, byte items
        /// and radio sub-titles are created already expanded.
        /// </summary>
        public bool AutoExpand
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds the whole tree from /IC/Modules/Tree, whose layout is Tree, then group nodes,
        /// then byte nodes, then setting nodes; each setting's UIControl attribute selects the
        /// control and model it gets. Tree items and ByteDictionary are cleared first, so calling
        /// this again after another IC loads replaces everything. Required attributes such as Name,
        /// Address, UIControl, BitsIndex and the per-control ones are read without null checks, so
        /// a missing one throws and leaves the build part-way done.
        /// </summary>
        public void SetupTree()
        {
            // The expand button is shown only when the IC description has a PopUpSettings node,
            // and hidden again when a reloaded IC has none.
            if (ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/PopUpSettings") != null)
            {
                TreeSettingsModel.treeModel.ExpandButtonVisibility = Visibility.Visible;
            }
            else
            {
                TreeSettingsModel.treeModel.ExpandButtonVisibility = Visibility.Collapsed;
            }

            // SelectSingleNode returns null when the IC has no Tree node, and TreeNode.Attributes
            // is dereferenced right away, so this method needs that node to exist.
            XmlNode TreeNode = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/Tree");
            // The compare ignores case, and a missing attribute counts as false:
            // AdvancedSettings="True" shows the checkbox, while an absent attribute hides it.
            if (TreeNode.Attributes["AdvancedSettings"]?.Value.ToLower() == "true")
            {
                AdvancedCheckbox.Visibility = Visibility.Visible;
            }
            else
            {
                AdvancedCheckbox.Visibility = Visibility.Collapsed;
            }

            if (TreeNode.Attributes["AutoExpand"]?.Value.ToLower() == "true")
            {
                AutoExpand = true;
            }
            else
            {
                AutoExpand = false;
            }

            // Clear the tree in case this is reloading
            this.Tree.Items.Clear();
            // Cleared together with the tree so byte models from a previous IC do not remain. Each
            // byte node registers its model again below.
            ByteDictionary.byteDict.Clear();

            // Every child of the Tree node is treated as a group and must carry a Name attribute.
            foreach (XmlNode groupNode in TreeNode.ChildNodes)
            {
                UserControls.TreeGroupTitle groupTreeItem = new UserControls.TreeGroupTitle
                {
                    Title = groupNode.Attributes["Name"].Value
                };

                // Tag defaults to basic when absent and is compared in lower case. Groups react
                // only to basic and engineering; any other tag leaves Visible at the control's own
                // default.
                string groupTag = groupNode.Attributes["Tag"]?.Value ?? "basic";
                if (groupTag.ToLower() == "basic")
                {
                    groupTreeItem.Visible = true;
                }
                else if (groupTag.ToLower() == "engineering")
                {
                    // Visibility follows IsEngineering on the shared model through a binding, so
                    // toggling that flag later shows or hides the group without a rebuild.
                    BindData(TreeSettingsModel.treeModel, groupTreeItem, "IsEngineering", UserControls.TreeGroupTitle.VisibleProperty);
                }

                Tree.Items.Add(groupTreeItem);
                // Each byte node gives one tree title, one ByteModel and one ByteDictionary entry
                // keyed by its Address attribute.
                foreach (XmlNode byteNode in groupNode.ChildNodes)
                {
                    UserControls.TreeByteTitle byteTreeItem = new UserControls.TreeByteTitle
                    {
                        Title = byteNode.Attributes["Name"].Value,
                        Visible = true,
                        ToolTip = byteNode.Attributes["Tooltip"]?.Value
                    };

                    if (AutoExpand)
                    {
                        byteTreeItem.ByteItem.IsExpanded = true;
                    }

                    // The byte title is added before its settings are known. Further down it is
                    // removed again when it turns out to be MultiBit-only or ends up with no
                    // children.
                    groupTreeItem.GroupItem.Items.Add(byteTreeItem);

                    // Byte tags accept basic, advanced and engineering. Advanced and engineering
                    // bind Visible to the matching flag on TreeSettingsModel.treeModel instead of
                    // setting it once.
                    string tag2 = byteNode.Attributes["Tag"]?.Value ?? "basic";
                    if (tag2.ToLower() == "basic")
                    {
                        byteTreeItem.Visible = true;
                    }
                    else if (tag2.ToLower() == "advanced")
                    {
                        BindData(TreeSettingsModel.treeModel, byteTreeItem, "IsAdvanced", UserControls.TreeByteTitle.VisibleProperty);
                    }
                    else if (tag2.ToLower() == "engineering")
                    {
                        BindData(TreeSettingsModel.treeModel, byteTreeItem, "IsEngineering", UserControls.TreeByteTitle.VisibleProperty);
                    }

                    // A byte whose only setting is a MultiBitProperty gets no visible entry,
                    // because that case builds a model but no control; its ByteModel is still
                    // registered below. The first child must carry a UIControl attribute, or this
                    // check throws.
                    if (byteNode.ChildNodes.Count == 1 && byteNode.ChildNodes[0].Attributes["UIControl"].Value == "MultiBitProperty")
                    {
                        groupTreeItem.GroupItem.Items.Remove(byteTreeItem);
                    }

                    // ByteModel.Name is the XML element name, while the dictionary key is the
                    // Address attribute.
                    ByteModel byteModel = new ByteModel
                    {
                        Name = byteNode.Name
                    };

                    // Dispatches on UIControl. Each case builds its controls and a PropertyModel
                    // describing the bits it covers, and appends that model to
                    // byteModel.Properties in document order.
                    foreach (XmlNode settingNode in byteNode.ChildNodes)
                    {
                        switch (settingNode.Attributes["UIControl"].Value)
                        {
                            case "Check":
                                {
                                    // A check box for a single bit. Its BitsIndex must be a plain
                                    // integer, e.g. "3" gives Index 3; a range such as "3-4" makes
                                    // int.Parse throw.
                                    UserControls.TreeCheckBox cb = new UserControls.TreeCheckBox
                                    {
                                        Title = settingNode.Attributes["Name"].Value,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };
                                    string tag3 = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag3.ToLower() == "basic")
                                    {
                                        cb.Visible = true;
                                    }
                                    else if (tag3.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, cb, "IsAdvanced", UserControls.TreeCheckBox.VisibleProperty);
                                    }
                                    else if (tag3.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, cb, "IsEngineering", UserControls.TreeCheckBox.VisibleProperty);
                                    }
                                    // Width follows the tree's ActualWidth through WidthConverter,
                                    // so the row resizes with the panel; the converter class
                                    // defines how the width is mapped.
                                    BindData(Tree, cb, "ActualWidth", WidthProperty, new WidthConverter());

                                    PropertyModel treeProperty = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "TreeCheck",
                                        Index = int.Parse(settingNode.Attributes["BitsIndex"].Value),
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };
                                    // IsChecked binds two-way by default, so clicking the box
                                    // updates treeProperty.TreeCheck, and model changes move the
                                    // box.
                                    BindData(treeProperty, cb.Checkbox, "TreeCheck", ToggleButton.IsCheckedProperty);
                                    byteModel.Properties.Add(treeProperty);
                                    byteTreeItem.ByteItem.Items.Add(cb);
                                    break;
                                }
                            case "Radio":
                                {
                                    // A titled sub-item holding one radio button per option.
                                    // AmountOfOptions sets the count, and the attributes Value0 to
                                    // Value(n-1) supply the captions; a missing ValueN attribute
                                    // throws.
                                    UserControls.TreeByteTitle subTitleTreeItem = new UserControls.TreeByteTitle
                                    {
                                        Title = settingNode.Attributes["Name"].Value,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };
                                    if (AutoExpand)
                                    {
                                        subTitleTreeItem.ByteItem.IsExpanded = true;
                                    }
                                    byteTreeItem.ByteItem.Items.Add(subTitleTreeItem);
                                    string tag4 = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag4.ToLower() == "basic")
                                    {
                                        subTitleTreeItem.Visible = true;
                                    }
                                    else if (tag4.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsAdvanced", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    else if (tag4.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsEngineering", UserControls.TreeByteTitle.VisibleProperty);
                                    }

                                    // AmountOfOptions is parsed again in each loop header. It must
                                    // be a non-negative integer; 0 gives an empty sub-item with no
                                    // buttons.
                                    UserControls.TreeRadioButton[] rbs = new UserControls.TreeRadioButton[int.Parse(settingNode.Attributes["AmountOfOptions"].Value)];
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        // GroupNameRadio joins the setting name and the byte
                                        // address, e.g. setting Mode at address 0x10 gives group
                                        // Mode0x10. Buttons of one setting therefore exclude each
                                        // other, while same-named settings in other bytes stay
                                        // independent.
                                        rbs[j] = new UserControls.TreeRadioButton
                                        {
                                            Title = settingNode.Attributes["Value" + j].Value,
                                            GroupNameRadio = settingNode.Name + byteNode.Attributes["Address"].Value
                                        };
                                    }
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        BindData(Tree, rbs[j], "ActualWidth", WidthProperty, new WidthConverter2());
                                        subTitleTreeItem.ByteItem.Items.Add(rbs[j]);
                                    }
                                    PropertyModel model = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "TreeRadio",
                                        AmountOfRadioButtons = int.Parse(settingNode.Attributes["AmountOfOptions"].Value),
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };
                                    // BitsIndex has three accepted forms: "0,2,5" gives Indices
                                    // [0, 2, 5]; "3-5" gives StartIndex 3 and EndIndex 5; "4"
                                    // gives StartIndex and EndIndex both 4. The comma test runs
                                    // first, so a value holding both a comma and a dash is read as
                                    // a list.
                                    if (settingNode.Attributes["BitsIndex"].Value.Contains(','))
                                    {
                                        model.Indices = settingNode.Attributes["BitsIndex"].Value.Split(',').Select(int.Parse).ToList();
                                    }
                                    else if (settingNode.Attributes["BitsIndex"].Value.Contains('-'))
                                    {
                                        model.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]);
                                        model.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]);
                                    }
                                    else
                                    {
                                        model.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value);
                                        model.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value);
                                    }
                                    

                                    // One bool is appended per button, and the button binds to it
                                    // by indexer path. Count - 1 taken right after Add is the slot
                                    // just appended, so button j binds to TreeRadioOptions[j] when
                                    // the list starts empty. RadioButtonNames keeps the captions
                                    // in the same order.
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        bool check = false;
                                        model.TreeRadioOptions.Add(check);
                                        BindData(model, rbs[j].RadioButton, $"TreeRadioOptions[{model.TreeRadioOptions.Count - 1}]", ToggleButton.IsCheckedProperty);
                                        model.RadioButtonNames.Add(rbs[j].Title);
                                    }
                                    byteModel.Properties.Add(model);
                                    break;
                                }
                            case "SliderWithConversion":
                                {
                                    // A slider whose displayed value is converted from the raw bit
                                    // field. Description, Unit and SliderMax are required here.
                                    UserControls.TreeSliderWithConversion dg = new UserControls.TreeSliderWithConversion
                                    {
                                        DescriptionSlider = settingNode.Attributes["Description"].Value,
                                        Unit = settingNode.Attributes["Unit"].Value,
                                        SliderMax = int.Parse(settingNode.Attributes["SliderMax"].Value),
                                        SettingNodePath = settingNode.ParentNode.ParentNode.Name + "/" + settingNode.ParentNode.Name + "/" + settingNode.Name,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };
                                    PropertyModel Pm = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "TreeSlider",
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };
                                    // The slider keeps a direct reference to its PropertyModel, in
                                    // addition to the value binding set further down.
                                    dg.property = Pm;
                                    // BitsIndex must be a dash range, e.g. "0-7" gives StartIndex
                                    // 0 and EndIndex 7. A single number has no second part after
                                    // Split('-'), so indexing [1] throws.
                                    Pm.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]);
                                    Pm.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]);

                                    byteModel.Properties.Add(Pm);

                                    // SliderMin is optional; without it the control keeps its own
                                    // minimum.
                                    if (settingNode.Attributes["SliderMin"] != null)
                                    {
                                        dg.SliderMin = int.Parse(settingNode.Attributes["SliderMin"].Value);
                                    }

                                    UserControls.TreeByteTitle smallByteTitle = new UserControls.TreeByteTitle
                                    {
                                        Title = settingNode.Attributes["Name"].Value
                                    };
                                    string tag = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag.ToLower() == "basic")
                                    {
                                        smallByteTitle.Visible = true;
                                    }
                                    else if (tag.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, smallByteTitle, "IsAdvanced", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    else if (tag.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, smallByteTitle, "IsEngineering", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    // A slider with SliderMax below 255 sits under its own titled
                                    // sub-item and uses WidthConverter2. A larger one goes
                                    // straight under the byte with WidthConverter and no
                                    // sub-title. E.g. SliderMax 15 is nested, while SliderMax 255
                                    // is not.
                                    if (dg.SliderMax < 255)
                                    {
                                        byteTreeItem.ByteItem.Items.Add(smallByteTitle);
                                    }

                                    // Conversion values are parsed with the invariant culture, so
                                    // "0.5" reads the same on any system locale. Multiply needs
                                    // MultiplyWith and may name a MultiplyWithNode; Percentage
                                    // needs DivideWith; any other TypeOfConversion sets neither.
                                    if (settingNode.Attributes["TypeOfConversion"].Value == "Multiply")
                                    {
                                        dg.MultiplicationValue = double.Parse(settingNode.Attributes["MultiplyWith"].Value, CultureInfo.InvariantCulture);
                                        if (settingNode.Attributes["MultiplyWithNode"] != null)
                                        {
                                            dg.MultiplicationValueNode = settingNode.Attributes["MultiplyWithNode"].Value;
                                        }
                                    }
                                    else if (settingNode.Attributes["TypeOfConversion"].Value == "Percentage")
                                    {
                                        dg.PercentageDivideValue = double.Parse(settingNode.Attributes["DivideWith"].Value, CultureInfo.InvariantCulture);
                                    }
                                    // Add is optional and falls back to 0.
                                    dg.AddValue = double.Parse(settingNode.Attributes["Add"]?.Value ?? "0", CultureInfo.InvariantCulture);

                                    if (dg.SliderMax < 255)
                                    {
                                        BindData(Tree, dg, "ActualWidth", WidthProperty, new WidthConverter2());
                                    }
                                    else
                                    {
                                        BindData(Tree, dg, "ActualWidth", WidthProperty, new WidthConverter());
                                    }
                                    // Slider.Value binds two-way by default, so dragging the
                                    // slider writes back to Pm.TreeSlider.
                                    BindData(Pm, dg.TreeSlider, "TreeSlider", Slider.ValueProperty);

                                    if (dg.SliderMax < 255)
                                    {
                                        smallByteTitle.ByteItem.Items.Add(dg);
                                    }
                                    else
                                    {
                                        byteTreeItem.ByteItem.Items.Add(dg);
                                    }
                                    break;
                                }
                            case "Slider":
                                {
                                    // Follows the same nesting and width rules as
                                    // SliderWithConversion, but shows the value unconverted and
                                    // sets no description, unit or node path.
                                    UserControls.TreeSliderWithoutConversion dg = new UserControls.TreeSliderWithoutConversion()
                                    {
                                        SliderMax = int.Parse(settingNode.Attributes["SliderMax"].Value),
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };

                                    UserControls.TreeByteTitle smallByteTitle = new UserControls.TreeByteTitle
                                    {
                                        Title = settingNode.Attributes["Name"].Value,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };
                                    string tag = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag.ToLower() == "basic")
                                    {
                                        smallByteTitle.Visible = true;
                                    }
                                    else if (tag.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, smallByteTitle, "IsAdvanced", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    else if (tag.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, smallByteTitle, "IsEngineering", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    if (dg.SliderMax < 255)
                                    {
                                        byteTreeItem.ByteItem.Items.Add(smallByteTitle);
                                    }

                                    if (dg.SliderMax < 255)
                                    {
                                        BindData(Tree, dg, "ActualWidth", WidthProperty, new WidthConverter2());
                                    }
                                    else
                                    {
                                        BindData(Tree, dg, "ActualWidth", WidthProperty, new WidthConverter());
                                    }

                                    PropertyModel Pm = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "TreeSlider",
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };
                                    Pm.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]);
                                    Pm.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]);

                                    byteModel.Properties.Add(Pm);
                                    dg.property = Pm;
                                    if (settingNode.Attributes["SliderMin"] != null)
                                    {
                                        dg.SliderMin = int.Parse(settingNode.Attributes["SliderMin"].Value);
                                    }
                                    BindData(Pm, dg.TreeSlider, "TreeSlider", Slider.ValueProperty);

                                    if (dg.SliderMax < 255)
                                    {
                                        smallByteTitle.ByteItem.Items.Add(dg);
                                    }
                                    else
                                    {
                                        byteTreeItem.ByteItem.Items.Add(dg);
                                    }
                                    break;
                                }
                            case "MultiBitProperty":
                                {
                                    // Builds only a model, no control. The setting spans BitsIndex
                                    // in this byte and BitsIndexSecondByte in the byte at
                                    // AddressOfOtherByte, and both must be dash ranges.
                                    PropertyModel model = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "MultiBitProperty",
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };
                                    model.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]);
                                    model.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]);

                                    model.StartIndex_2 = int.Parse(settingNode.Attributes["BitsIndexSecondByte"].Value.Split('-')[0]);
                                    model.EndIndex_2 = int.Parse(settingNode.Attributes["BitsIndexSecondByte"].Value.Split('-')[1]);

                                    model.OtherAddress = settingNode.Attributes["AddressOfOtherByte"].Value;

                                    byteModel.Properties.Add(model);
                                    break;
                                }
                            case "MultiByteProperty_0":
                                {
                                    // Covers the part of a value held in this byte (BitsIndex).
                                    // The bit range of the full value is TotalValueIndex, and
                                    // AddressOfOtherByte names the other byte. This case builds
                                    // the slider for the value; MultiByteProperty_1 below builds
                                    // only a model.
                                    UserControls.TreeByteTitle subTitleTreeItem = new UserControls.TreeByteTitle
                                    {
                                        Title = settingNode.Attributes["Name"].Value,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };

                                    string tag = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag.ToLower() == "basic")
                                    {
                                        subTitleTreeItem.Visible = true;
                                    }
                                    else if (tag.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsAdvanced", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    else if (tag.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsEngineering", UserControls.TreeByteTitle.VisibleProperty);
                                    }

                                    PropertyModel model = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "MultiByteProperty_0",
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };
                                    model.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]);
                                    model.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]);

                                    model.OtherAddress = settingNode.Attributes["AddressOfOtherByte"].Value;

                                    model.MultiByteStartIndex = int.Parse(settingNode.Attributes["TotalValueIndex"].Value.Split('-')[0]);
                                    model.MultiByteEndIndex = int.Parse(settingNode.Attributes["TotalValueIndex"].Value.Split('-')[1]);
                                    byteModel.Properties.Add(model);

                                    // Only the presence of TypeOfConversion decides which slider
                                    // type is built. Its maximum comes from Max, else from
                                    // SliderMax; with neither, int.Parse receives null and throws.
                                    // These sliders always go straight under the byte item with
                                    // WidthConverter, whatever their maximum.
                                    if (settingNode.Attributes["TypeOfConversion"] != null)
                                    {
                                        UserControls.TreeSliderWithConversion dg = new UserControls.TreeSliderWithConversion
                                        {
                                            SliderMax = int.Parse(settingNode.Attributes["Max"]?.Value ?? settingNode.Attributes["SliderMax"]?.Value),
                                            ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                        };

                                        BindData(Tree, dg, "ActualWidth", WidthProperty, new WidthConverter());
                                        BindData(model, dg.TreeSlider, "TreeSlider", Slider.ValueProperty);

                                        byteTreeItem.ByteItem.Items.Add(dg);
                                        // Description and Unit are optional here and fall back to
                                        // empty text, unlike in the SliderWithConversion case,
                                        // where they are required.
                                        dg.DescriptionSlider = settingNode.Attributes["Description"]?.Value ?? "";
                                        dg.Unit = settingNode.Attributes["Unit"]?.Value ?? "";
                                        dg.SettingNodePath = settingNode.ParentNode.ParentNode.Name + "/" + settingNode.ParentNode.Name + "/" + settingNode.Name;
                                        if (settingNode.Attributes["TypeOfConversion"].Value == "Multiply")
                                        {
                                            dg.MultiplicationValue = double.Parse(settingNode.Attributes["MultiplyWith"].Value, CultureInfo.InvariantCulture);
                                            if (settingNode.Attributes["MultiplyWithNode"] != null)
                                            {
                                                dg.MultiplicationValueNode = settingNode.Attributes["MultiplyWithNode"].Value;
                                            }

                                        }
                                        else if (settingNode.Attributes["TypeOfConversion"].Value == "Percentage")
                                        {
                                            dg.PercentageDivideValue = double.Parse(settingNode.Attributes["DivideWith"].Value, CultureInfo.InvariantCulture);
                                        }
                                        // Unlike the SliderWithConversion case, no Add attribute
                                        // is read here, so AddValue keeps the control's default.
                                        dg.property = model;
                                    }
                                    else
                                    {
                                        UserControls.TreeSliderWithoutConversion dg = new UserControls.TreeSliderWithoutConversion()
                                        {
                                            SliderMax = int.Parse(settingNode.Attributes["Max"]?.Value ?? settingNode.Attributes["SliderMax"]?.Value)
                                        };

                                        BindData(Tree, dg, "ActualWidth", WidthProperty, new WidthConverter());
                                        BindData(model, dg.TreeSlider, "TreeSlider", Slider.ValueProperty);
                                        byteTreeItem.ByteItem.Items.Add(dg);
                                        dg.property = model;
                                    }
                                    break;
                                }
                            case "MultiByteProperty_1":
                                {
                                    // Only a model: these bits belong to the value described by
                                    // TotalValueIndex and AddressOfOtherByte, and no control is
                                    // created in this case.
                                    PropertyModel model = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "MultiByteProperty_1",
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };
                                    model.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]);
                                    model.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]);

                                    model.OtherAddress = settingNode.Attributes["AddressOfOtherByte"].Value;

                                    model.MultiByteStartIndex = int.Parse(settingNode.Attributes["TotalValueIndex"].Value.Split('-')[0]);
                                    model.MultiByteEndIndex = int.Parse(settingNode.Attributes["TotalValueIndex"].Value.Split('-')[1]);
                                    byteModel.Properties.Add(model);
                                    break;
                                }
                            case "ComboBox":
                                {
                                    // A drop-down stored with TypeOfControl TreeRadio, so its
                                    // model is handled like a radio group: one bool per option,
                                    // with ComboBoxItem.IsSelected as each option's flag.
                                    UserControls.TreeComboBox TCB = new UserControls.TreeComboBox()
                                    {
                                        Title = settingNode.Attributes["Name"].Value,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };
                                    string tag = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag.ToLower() == "basic")
                                    {
                                        TCB.Visible = true;
                                    }
                                    else if (tag.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, TCB, "IsAdvanced", UserControls.TreeComboBox.VisibleProperty);
                                    }
                                    else if (tag.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, TCB, "IsEngineering", UserControls.TreeComboBox.VisibleProperty);
                                    }

                                    ComboBoxItem[] cbis = new ComboBoxItem[int.Parse(settingNode.Attributes["AmountOfOptions"].Value)];
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        cbis[j] = new ComboBoxItem()
                                        {
                                            Content = settingNode.Attributes["Value" + j.ToString()].Value,
                                        };
                                        // Options whose Value text is empty are left out of the
                                        // list but keep their slot in the model, so indices still
                                        // line up with ValueN. E.g. AmountOfOptions 4 with Value2
                                        // empty shows three entries, while TreeRadioOptions has
                                        // four bools and RadioButtonNames[2] is empty.
                                        if (settingNode.Attributes["Value" + j].Value != "")
                                        {
                                            TCB.ComboBoxControl.Items.Add(cbis[j]);
                                        }
                                    }
                                    BindData(Tree, TCB, "ActualWidth", WidthProperty, new WidthConverter2());

                                    byteTreeItem.ByteItem.Items.Add(TCB);
                                    PropertyModel model = new PropertyModel();
                                    model.Name = settingNode.Name;
                                    model.TypeOfControl = "TreeRadio";
                                    model.AmountOfRadioButtons = int.Parse(settingNode.Attributes["AmountOfOptions"].Value);
                                    // Unlike the Radio case, BitsIndex must be a dash range here;
                                    // list and single-number forms are not accepted.
                                    model.StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]);
                                    model.EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]);
                                    model.PropertyName = settingNode.Attributes["Name"].Value;
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        bool check = false;
                                        model.TreeRadioOptions.Add(check);
                                        // ComboBoxItem.IsSelected binds two-way by default, so
                                        // picking an entry sets its bool in the model.
                                        BindData(model, cbis[j], $"TreeRadioOptions[{model.TreeRadioOptions.Count - 1}]", ListBoxItem.IsSelectedProperty);
                                        model.RadioButtonNames.Add(cbis[j].Content.ToString());
                                    }
                                    byteModel.Properties.Add(model);
                                    break;
                                }
                            case "RadioDiscreteValues":
                                {
                                    // Radio buttons whose captions come from the comma-separated
                                    // Options attribute, split again for each button. Options must
                                    // hold at least AmountOfOptions entries, or index j throws.
                                    UserControls.TreeByteTitle subTitleTreeItem = new UserControls.TreeByteTitle
                                    {
                                        Title = settingNode.Attributes["Name"].Value,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };

                                    byteTreeItem.ByteItem.Items.Add(subTitleTreeItem);

                                    if (AutoExpand)
                                    {
                                        subTitleTreeItem.ByteItem.IsExpanded = true;
                                    }

                                    UserControls.TreeRadioButton[] rbs = new UserControls.TreeRadioButton[int.Parse(settingNode.Attributes["AmountOfOptions"].Value)];
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        rbs[j] = new UserControls.TreeRadioButton
                                        {
                                            Title = settingNode.Attributes["Options"].Value.Split(',')[j],
                                            GroupNameRadio = settingNode.Name + byteNode.Attributes["Address"].Value
                                        };
                                    }
                                    string tag = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag.ToLower() == "basic")
                                    {
                                        subTitleTreeItem.Visible = true;
                                    }
                                    else if (tag.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsAdvanced", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    else if (tag.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsEngineering", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        BindData(Tree, rbs[j], "ActualWidth", WidthProperty, new WidthConverter2());
                                        subTitleTreeItem.ByteItem.Items.Add(rbs[j]);
                                    }
                                    // Every entry of Values must parse as an int, e.g. "1,2,4,8"
                                    // gives [1, 2, 4, 8]. Surrounding spaces are allowed by
                                    // int.Parse, but an empty entry throws.
                                    List<int> discreteValues = settingNode.Attributes["Values"].Value.Split(',').ToList().Select(x => int.Parse(x)).ToList();

                                    PropertyModel model = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "TreeRadioDiscrete",
                                        AmountOfRadioButtons = int.Parse(settingNode.Attributes["AmountOfOptions"].Value),
                                        StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]),
                                        EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]),
                                        RadioDiscreteValues = discreteValues,
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };

                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        bool check = false;
                                        model.TreeRadioOptions.Add(check);
                                        model.RadioButtonNames.Add(rbs[j].Title);
                                        BindData(model, rbs[j].RadioButton, $"TreeRadioOptions[{model.TreeRadioOptions.Count - 1}]", ToggleButton.IsCheckedProperty);
                                    }
                                    byteModel.Properties.Add(model);
                                    break;
                                }
                            case "RadioDiscreteValuesDependant":
                                {
                                    // Builds the same controls as RadioDiscreteValues, but Values
                                    // is kept as raw strings in RadioDiscreteValuesDependant, so
                                    // nothing here requires the entries to be numbers.
                                    UserControls.TreeByteTitle subTitleTreeItem = new UserControls.TreeByteTitle
                                    {
                                        Title = settingNode.Attributes["Name"].Value,
                                        ToolTip = settingNode.Attributes["Tooltip"]?.Value
                                    };

                                    byteTreeItem.ByteItem.Items.Add(subTitleTreeItem);

                                    if (AutoExpand)
                                    {
                                        subTitleTreeItem.ByteItem.IsExpanded = true;
                                    }

                                    UserControls.TreeRadioButton[] rbs = new UserControls.TreeRadioButton[int.Parse(settingNode.Attributes["AmountOfOptions"].Value)];
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        rbs[j] = new UserControls.TreeRadioButton
                                        {
                                            Title = settingNode.Attributes["Options"].Value.Split(',')[j],
                                            GroupNameRadio = settingNode.Name + byteNode.Attributes["Address"].Value
                                        };
                                    }
                                    string tag = settingNode.Attributes["Tag"]?.Value ?? "basic";
                                    if (tag.ToLower() == "basic")
                                    {
                                        subTitleTreeItem.Visible = true;
                                    }
                                    else if (tag.ToLower() == "advanced")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsAdvanced", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    else if (tag.ToLower() == "engineering")
                                    {
                                        BindData(TreeSettingsModel.treeModel, subTitleTreeItem, "IsEngineering", UserControls.TreeByteTitle.VisibleProperty);
                                    }
                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        BindData(Tree, rbs[j], "ActualWidth", WidthProperty, new WidthConverter2());
                                        subTitleTreeItem.ByteItem.Items.Add(rbs[j]);
                                    }
                                    List<string> discreteValues = settingNode.Attributes["Values"].Value.Split(',').ToList();

                                    PropertyModel model = new PropertyModel
                                    {
                                        Name = settingNode.Name,
                                        TypeOfControl = "TreeRadioDiscreteDependant",
                                        AmountOfRadioButtons = int.Parse(settingNode.Attributes["AmountOfOptions"].Value),
                                        StartIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[0]),
                                        EndIndex = int.Parse(settingNode.Attributes["BitsIndex"].Value.Split('-')[1]),
                                        RadioDiscreteValuesDependant = discreteValues,
                                        PropertyName = settingNode.Attributes["Name"].Value
                                    };

                                    for (int j = 0; j < int.Parse(settingNode.Attributes["AmountOfOptions"].Value); j++)
                                    {
                                        bool check = false;
                                        model.TreeRadioOptions.Add(check);
                                        model.RadioButtonNames.Add(rbs[j].Title);
                                        BindData(model, rbs[j].RadioButton, $"TreeRadioOptions[{model.TreeRadioOptions.Count - 1}]", ToggleButton.IsCheckedProperty);
                                    }
                                    byteModel.Properties.Add(model);
                                    break;
                                }
                            // An unrecognised UIControl adds neither a control nor a model, so
                            // that setting is absent from its byte.
                            default:
                                break;
                        }



                    }
                    // Registered after all settings are processed, so the dictionary receives the
                    // finished model. The Address attribute is required.
                    ByteDictionary.SetByte(byteNode.Attributes["Address"].Value, byteModel);
                    // Bytes left with no child controls are dropped from the view, e.g. a byte
                    // whose settings are all MultiByteProperty_1 or of unknown type. Their models
                    // stay registered.
                    if (byteTreeItem.ByteItem.Items.Count == 0)
                    {
                        groupTreeItem.GroupItem.Items.Remove(byteTreeItem);
                    }
                }

            }


        }

        /// <summary>
        /// Created once in UserControl_Loaded. Each start method sets TreeButtonEnabled to false
        /// before RunWorkerAsync, and only the completion handler sets it back, because
        /// RunWorkerAsync throws while the same worker is busy.
        /// </summary>
        BackgroundWorker ReadWorker { get; set; }
        BackgroundWorker WriteWorker { get; set; }
        BackgroundWorker WriteChangesWorker { get; set; }

        /// <summary>
        /// Guards the one-time setup below and stays true for the life of this instance.
        /// </summary>
        private bool UserControlLoaded = false;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only reload this the first time. Subsequent loads are from switching pages, so we don't want to reload it every time
            if (!UserControlLoaded)
            {
                SetupTree();

                ReadWorker = new BackgroundWorker();
                ReadWorker.DoWork += ReadWorker_DoWork;
                ReadWorker.RunWorkerCompleted += ReadWorker_RunWorkerCompleted;

                WriteWorker = new BackgroundWorker();
                WriteWorker.DoWork += WriteWorker_DoWork;
                WriteWorker.RunWorkerCompleted += WriteWorker_RunWorkerCompleted;

                WriteChangesWorker = new BackgroundWorker();
                WriteChangesWorker.DoWork += WriteChangesWorker_DoWork;
                WriteChangesWorker.RunWorkerCompleted += WriteChangesWorker_RunWorkerCompleted;

                UserControlLoaded = true;
            }
        }

        /// <summary>
        /// RunWorkerCompleted runs back on the thread that started the worker, and it also runs
        /// when DoWork threw. The buttons therefore return after a failed write too; e.Error is not
        /// examined.
        /// </summary>
        private void WriteChangesWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = true;
        }

        /// <summary>
        /// A false return from Write(true) is reported as having no changes, and the read-back is
        /// skipped.
        /// </summary>
        private void WriteChangesWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (TreeSettingsModel.treeModel.Write(true))
            {
                // The device is read back after writing so the tree shows what the chip actually
                // holds. The worker waits for the read, so it completes only after it.
                if (TreeSettingsModel.treeModel.Read().Result)
                {
                    MessageClass.PublishMessage("Changed settings block written to device", Brushes.Green);
                    // A warning for one device name: when the name contains the checked text and
                    // the byte stored under 0x70_13 has a HexValue below 10, the warning box shown
                    // is raised. It goes through tree_dispatcher because DoWork runs on a pool
                    // thread, while WPF windows must be created on the UI thread.
                    if (ICModel.CurrentIC.DeviceName.Contains("IQS625") && ByteDictionary.GetByte("0x70_13").HexValue < 10)
                    {
                        tree_dispatcher.Invoke(() => Xceed.Wpf.Toolkit.MessageBox.Show("The Interval UI Divider is <10 and should be >=10", "Interval UI Divider Warning", MessageBoxButton.OK, MessageBoxImage.Warning));
                    }
                }
                else
                {
                    MessageClass.PublishMessage("Error reading from device", Brushes.Red);
                }
            }
            else
            {
                MessageClass.PublishMessage("No changes to write", Brushes.Orange);
            }
        }

        private void WriteWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = true;
        }

        private void WriteWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Write(false) writes every setting, not only changed ones. A write that throws ends
            // the worker, and success is published only when the read-back succeeds.
            TreeSettingsModel.treeModel.Write(false);

            // .Result blocks this worker thread until the read finishes; the UI thread stays free.
            if (TreeSettingsModel.treeModel.Read().Result)
            {
                MessageClass.PublishMessage("Settings written to device", Brushes.Green);
                // The same device check as after a changed-only write, made against the values
                // just read back.
                if (ICModel.CurrentIC.DeviceName.Contains("IQS625") && ByteDictionary.GetByte("0x70_13").HexValue < 10)
                {
                    tree_dispatcher.Invoke(() => Xceed.Wpf.Toolkit.MessageBox.Show("The Interval UI Divider is <10 and should be >=10", "Interval UI Divider Warning", MessageBoxButton.OK, MessageBoxImage.Warning));
                }
            }
            else
            {
                MessageClass.PublishMessage("Error reading from device", Brushes.Red);
            }
        }

        private void ReadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = true;
        }

        /// <summary>
        /// Reads every setting and reports the outcome on the message bar. The blocking wait on
        /// Read().Result happens on the worker thread.
        /// </summary>
        private void ReadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (TreeSettingsModel.treeModel.Read().Result)
            {
                MessageClass.PublishMessage("Settings read from device", Brushes.Green);
                // The same device check as in the write workers, run against the freshly read
                // values.
                if (ICModel.CurrentIC.DeviceName.Contains("IQS625") && ByteDictionary.GetByte("0x70_13").HexValue < 10)
                {
                    tree_dispatcher.Invoke(() => Xceed.Wpf.Toolkit.MessageBox.Show("The Interval UI Divider is <10 and should be >=10", "Interval UI Divider Warning", MessageBoxButton.OK, MessageBoxImage.Warning));
                }
            }
            else
            {
                MessageClass.PublishMessage("Error reading from device", Brushes.Red);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The button takes the same path as the read event from ReadButtonPressAggregator.
        /// </summary>
        private void ReadFromChipButton_Click(object sender, RoutedEventArgs e)
        {
            ReadAllFromChip();
        }

        /// <summary>
        /// Disables the buttons, then starts the read. UserControl_Loaded must have run once first,
        /// since ReadWorker is null until then.
        /// </summary>
        public void ReadAllFromChip()
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = false;
            ReadWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Starts a full write. As with the other starts, the buttons stay disabled until
        /// WriteWorker_RunWorkerCompleted runs.
        /// </summary>
        private void WriteToChipButton_Click(object sender, RoutedEventArgs e)
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = false;
            WriteWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Binds a dependency property of the control to a path on Source. No Mode is set, so the
        /// target property's metadata decides the direction: IsChecked, Slider.Value and
        /// ComboBoxItem.IsSelected are two-way by default. propToBind may be an indexer path such
        /// as TreeRadioOptions[2].
        /// </summary>
        public void BindData(
            object Source,
            Control control,
            string propToBind,
            DependencyProperty propToBindTo
            )
        {
            Binding binding = new Binding(propToBind)
            {
                Source = Source,
                Path = new PropertyPath(propToBind)
            };
            control.SetBinding(propToBindTo, binding);
        }

        private void EditTreeButton_Click(object sender, RoutedEventArgs e)
        {
            // The Closing handler is removed before it is added, so the shared window keeps one.
            EditTreeWindow.Closing -= new CancelEventHandler(Window_Closing);
            EditTreeWindow.Closing += new CancelEventHandler(Window_Closing);
            // Modal: it blocks this handler until the window is dismissed, and dismissing it only
            // hides the window through Window_Closing.
            EditTreeWindow.ShowDialog();
        }

        /// <summary>
        /// Hides the shared edit window rather than closing it, so the same instance can be shown
        /// again.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            EditTreeWindow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Cancelling the close and hiding the window keeps the static instance usable for the next
        /// ShowDialog.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            EditTreeWindow.Hide();
        }

        private void ExportHFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the shared model; the button adds no checks of its own.
            TreeSettingsModel.treeModel.GenerateHFile();
        }

        private void ExportSettingsCSVButton_Click(object sender, RoutedEventArgs e)
        {
            TreeSettingsModel.treeModel.WriteSettingParameterValuesToFile();
        }

        private void ImportHFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the shared model and passes true through to ImportHFile.
            TreeSettingsModel.treeModel.ImportHFile(true);
        }

        /// <summary>
        /// Same as the overload above but adds a value converter. Here it derives control widths
        /// from the tree's ActualWidth.
        /// </summary>
        public void BindData(
                    object Source,
                    Control control,
                    string propToBind,
                    DependencyProperty propToBindTo,
                    IValueConverter Converter
                    )
        {
            Binding binding = new Binding(propToBind)
            {
                Source = Source,
                Path = new PropertyPath(propToBind),
                Converter = Converter
            };
            control.SetBinding(propToBindTo, binding);
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            // Sets IsAdvanced on the shared model; every control whose Visible is bound to
            // IsAdvanced receives true through its binding.
            TreeSettingsModel.treeModel.IsAdvanced = true;
        }

        private void ExpandSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The PopUpSettings node must exist, or the attribute reads below throw. SetupTree
            // shows this button only when the node is present.
            XmlNode PopUpSettings = ICModel.CurrentIC.ICDocument.DocumentElement.SelectSingleNode("/IC/Modules/PopUpSettings");
            PopUpSettingsWindow.Width = double.Parse(PopUpSettings.Attributes["WindowWidth"].Value, CultureInfo.InvariantCulture);
            // The minimum size is set to the requested size, so the user can enlarge the window
            // but not shrink it below the values from WindowWidth and WindowHeight, parsed with
            // the invariant culture.
            PopUpSettingsWindow.MinWidth = double.Parse(PopUpSettings.Attributes["WindowWidth"].Value, CultureInfo.InvariantCulture);
            PopUpSettingsWindow.Height = double.Parse(PopUpSettings.Attributes["WindowHeight"].Value, CultureInfo.InvariantCulture);
            PopUpSettingsWindow.MinHeight = double.Parse(PopUpSettings.Attributes["WindowHeight"].Value, CultureInfo.InvariantCulture);
            // The handlers are removed before they are added, so the shared window keeps one of
            // each.
            PopUpSettingsWindow.Closing -= new CancelEventHandler(PopUpSettingsWindow_Closing);
            PopUpSettingsWindow.Deactivated -= new EventHandler(PopUpSettingsWindow_Deactivated);
            PopUpSettingsWindow.Closing += new CancelEventHandler(PopUpSettingsWindow_Closing);
            PopUpSettingsWindow.Deactivated += new EventHandler(PopUpSettingsWindow_Deactivated);
            // Show is modeless, unlike the edit window's ShowDialog. Activate brings a window that
            // is already open to the front.
            PopUpSettingsWindow.Show();
            PopUpSettingsWindow.Activate();
        }

        private void PopUpSettingsWindow_Deactivated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hiding instead of closing keeps the static pop-up window reusable.
        /// </summary>
        private void PopUpSettingsWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            PopUpSettingsWindow.Hide();
        }

        private async void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (Xceed.Wpf.Toolkit.MessageBox.Show("Do you want to load the last settings written to the chip?", "Recent Settings", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The recent-settings file path is built as XMLDataPath + DeviceName +
                // "_RecentSettings.h". The link is hidden only after the load succeeds, and only
                // when the user answers Yes; a failed load is shown.
                try
                {
                    // Awaited on the UI thread, so the link collapses only after ReadHFile has
                    // finished without throwing.
                    await TreeSettingsModel.treeModel.ReadHFile(ICModel.CurrentIC.XMLDataPath + ICModel.CurrentIC.DeviceName + "_RecentSettings.h", false);
                    TreeSettingsModel.treeModel.LoadLastSettingsVisibility = Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    MessageClass.PublishMessage("H File not imported: " + ex.Message, Brushes.Red);
                }
            }
        }

        private void WriteChangesToChipButton_Click(object sender, RoutedEventArgs e)
        {
            WriteChangesToChip();
        }

        /// <summary>
        /// Starts a write of changed settings only. It is reached both from the button and from
        /// WriteButtonPressAggregator, and like ReadAllFromChip it needs UserControl_Loaded to have
        /// created the worker.
        /// </summary>
        public void WriteChangesToChip()
        {
            TreeSettingsModel.treeModel.TreeButtonEnabled = false;
            WriteChangesWorker.RunWorkerAsync();
        }
    }
}
