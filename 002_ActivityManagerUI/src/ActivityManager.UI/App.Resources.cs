/*
 * Builds the app-wide resource dictionary in code, holding converters, colours, sizes,
 * per-platform values and styles.
 */
using System.Collections.Generic;
using ActivityManager.Core.Behaviors;
using ActivityManager.Core.Converters;
using ActivityManager.UI.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ActivityManager.UI
{
    public partial class App : Application
    {
        /// <summary>
        /// Order matters: direct Resources["key"] reads and BasedOn casts need their key added
        /// above, while DynamicResource values resolve later.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.MergedDictionaries.Add(new ListTemplates());
            Resources.Add("ImageByte", new ImageByteConverter());
            Resources.Add("ListVisibility", new ListVisibilityConverter());
            Resources.Add("InverseBool", new InverseBoolConverter());
            Resources.Add("DateStringConvert", new DateToStringConverter());
            Resources.Add("IntEnum", new IntEnumConverter());
            Resources.Add("FirstValidationErrorConverter", new FirstValidationErrorConverter());
            Resources.Add("DropdownToStringConverter", new DropdownConfigurationConverter());


            Resources.Add("QUAMEVIKRed", new Color(0.7176470756530762, 0.07058823853731155, 0.20392157137393951, 1.0));
            Resources.Add("primaryColor", new Color(1.0, 1.0, 1.0, 1.0));
            Resources.Add("secondaryColor", new Color(0.7176470756530762, 0.07058823853731155, 0.20392157137393951, 1.0));
            Resources.Add("labelFontSize", 12.0);
            Resources.Add("labelTextColor", new Color(0.0, 0.0, 0.0, 1.0));
            Resources.Add("actionBarBackgroundColor", new Color(0.9607843160629272, 0.9647058844566345, 0.9803921580314636, 1.0));
            Resources.Add("whiteTextColor", new Color(1.0, 1.0, 1.0, 1.0));
            Resources.Add("black", new Color(0.0, 0.0, 0.0, 1.0));
            Resources.Add("buttonFontSize", 16.0);
            Resources.Add("buttonBackgroundColor", new Color(0.7176470756530762, 0.07058823853731155, 0.20392157137393951, 1.0));
            Resources.Add("buttonTextColor", Color.Black);
            Resources.Add("WhiteColor", new Color(1.0, 1.0, 1.0, 1.0));
            Resources.Add("BlackColor", new Color(0.0, 0.0, 0.0, 1.0));
            Resources.Add("GreenColor", new Color(0.0, 0.6509804129600525, 0.6117647290229797, 1.0));
            Resources.Add("ErrorColor", new Color(1.0, 0.32156863808631897, 0.32156863808631897, 1.0));
            Resources.Add("statusBarMargin", new OnPlatform<Thickness>
            {
                iOS = new Thickness(0, 25, 0, 0),
                Android = new Thickness(0, 0, 0, 0),
                WinPhone = new Thickness(0, 0, 0, 0)
            });
            Resources.Add("actionBarHeight", new OnPlatform<GridLength>
            {
                iOS = new GridLength(85),
                Android = new GridLength(60),
                WinPhone = new GridLength(60),
            });
            Resources.Add("footerBarHeight", new OnPlatform<GridLength>
            {
                iOS = new GridLength(75),
                Android = new GridLength(75),
                WinPhone = new GridLength(75)
            });
            Resources.Add("entryTextColor", Color.Black);
            Resources.Add("entryBackgroundColor", Color.White);
            Resources.Add("defaultFontFamily", new OnPlatform<string>());

            Resources.Add("LittleSize", new OnPlatform<double>
            {
                Platforms =
                {
                    new On { Platform = new List<string> { "iOS" }, Value = "11" },
                    new On { Platform = new List<string> { "Android", "UWP", "WinRT", "WinPhone" }, Value = "12" },
                }
            });

            Resources.Add("ValidationErrorLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = Resources["ErrorColor"]
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = Resources["LittleSize"]
                    }
                }
            });
            Resources.Add("fontAwesomeLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("secondaryColor")
                    }
                }
            });
            Resources.Add("buttonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = new DynamicResource("buttonBackgroundColor")
                    },
                    new Setter()
                    {
                        Property = Button.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter()
                    {
                        Property = Button.FontSizeProperty,
                        Value = new DynamicResource("buttonFontSize")
                    },
                    new Setter()
                    {
                        Property = Button.TextColorProperty,
                        Value = new DynamicResource("buttonTextColor")
                    }
                }
            });
            Resources.Add("TabButtonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = new DynamicResource("primaryColor")
                    },
                    new Setter
                    {
                        Property = Button.BorderColorProperty,
                        Value = new DynamicResource("secondaryColor")
                    },
                    new Setter
                    {
                        Property = Button.BorderWidthProperty, Value = 2.0
                    },
                    new Setter
                    {
                        Property = VisualElement.HeightRequestProperty, Value = 50.0
                    },
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = new DynamicResource("labelTextColor")
                    },
                    new Setter
                    {
                        Property = Button.FontSizeProperty,
                        Value = new DynamicResource("labelFontSize")
                    },
                    new Setter()
                    {
                        Property = Button.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Start
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand
                    }
                }
            });
            Resources.Add("TabButtonDisabledStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = new DynamicResource("primaryColor")
                    },
                    new Setter
                    {
                        Property = Button.BorderColorProperty,
                        Value = new DynamicResource("primaryColor")
                    },
                    new Setter
                    {
                        Property = Button.BorderWidthProperty, Value = 2.0
                    },
                    new Setter
                    {
                        Property = VisualElement.HeightRequestProperty, Value = 50.0
                    },
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = new DynamicResource("labelTextColor")
                    },
                    new Setter
                    {
                        Property = Button.FontSizeProperty,
                        Value = new DynamicResource("labelFontSize")
                    },
                    new Setter()
                    {
                        Property = Button.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Start
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand
                    }
                }
            });
            Resources.Add("actionBarStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = new DynamicResource("primaryColor")
                    },
                    new Setter()
                    {
                        Property = View.MarginProperty,
                        Value = new DynamicResource("statusBarMargin")
                    }
                }
            });
            Resources.Add("labelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = Label.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("labelTextColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = new OnIdiom<double>
                        {
                            Phone = 10, Tablet = 12, Desktop = 12,
                        }
                    }
                }
            });
            Resources.Add("tableViewStyle", new Style(typeof(TableView))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = new DynamicResource("primaryColor")
                    },
                    new Setter()
                    {
                        Property = View.MarginProperty,
                        Value = new DynamicResource("statusBarMargin")
                    }
                }
            });
            Resources.Add("EntryStyle", new Style(typeof(Entry))
            {
                Triggers =
                {
                    new Trigger(typeof(Entry))
                    {
                        Property = Entry.IsFocusedProperty,
                        Value = "True",
                        Setters =
                        {
                            new Setter()
                            {
                                Property = Entry.OpacityProperty,
                                Value = 1.0
                            },
                        }
                    }
                },
                Setters =
                {
                    new Setter()
                    {
                        Property = Entry.BackgroundColorProperty,
                        Value = new DynamicResource("entryBackgroundColor")
                    },
                    new Setter()
                    {
                        Property = Entry.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter()
                    {
                        Property = Entry.TextColorProperty,
                        Value = new DynamicResource("entryTextColor")
                    },
                    new Setter()
                    {
                        Property = LineColorBehavior.ApplyLineColorProperty,
                        Value = true
                    },
                    new Setter()
                    {
                        Property = LineColorBehavior.LineColorProperty,
                        Value = Resources["BlackColor"]
                    },
                }
            });
            Resources.Add("UwpEntryStyle", new Style(typeof(Entry))
            {
                Triggers =
                {
                    new Trigger(typeof(Entry))
                    {
                        Property = Entry.IsFocusedProperty,
                        Value = "True",
                        Setters =
                        {
                            new Setter()
                            {
                                Property = Entry.OpacityProperty,
                                Value = 1.0
                            },
                            new Setter()
                            {
                                Property = LineColorBehavior.LineColorProperty,
                                Value = Resources["GreenColor"]
                            },
                        }
                    }
                },
                Setters =
                {
                    new Setter()
                    {
                        Property = Entry.BackgroundColorProperty,
                        Value = new DynamicResource("entryBackgroundColor")
                    },
                    new Setter()
                    {
                        Property = Entry.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter()
                    {
                        Property = Entry.TextColorProperty,
                        Value = new DynamicResource("entryTextColor")
                    },
                    new Setter()
                    {
                        Property = LineColorBehavior.ApplyLineColorProperty,
                        Value = true
                    },
                    new Setter()
                    {
                        Property = LineColorBehavior.LineColorProperty,
                       Value = Color.Gray
                    },
                }
            });
            Resources.Add("editorStyle", new Style(typeof(Editor))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = Editor.BackgroundColorProperty,
                        Value = new DynamicResource("entryBackgroundColor")
                    },
                    new Setter()
                    {
                        Property = Editor.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter()
                    {
                        Property = Editor.TextColorProperty,
                        Value = new DynamicResource("entryTextColor")
                    },
                }
            });
            Resources.Add("pickerStyle", new Style(typeof(Picker))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = Picker.BackgroundColorProperty,
                        Value = new DynamicResource("entryBackgroundColor")
                    },
                    new Setter()
                    {
                        Property = Picker.FontFamilyProperty,
                        Value = new DynamicResource("defaultFontFamily")
                    },
                    new Setter()
                    {
                        Property = Picker.TextColorProperty,
                        Value = new DynamicResource("black")
                    },
                }
            });
            Resources.Add("switchStyle", new Style(typeof(Switch))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Start
                    },
                    new Setter
                    {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList()
                        {
                            new VisualStateGroup()
                            {
                                Name = "CommonStates",
                                States =
                                {
                                    new VisualState()
                                    {
                                        Name = "On",
                                        Setters =
                                        {
                                            new Setter()
                                            {
                                                Property = Switch.ThumbColorProperty,
                                                Value = Resources["GreenColor"]
                                            }
                                        }
                                    },
                                    new VisualState()
                                    {
                                        Name = "Off",
                                        Setters =
                                        {
                                            new Setter()
                                            {
                                                Property = Switch.ThumbColorProperty,
                                                Value = Resources["QUAMEVIKRed"]
                                            }
                                        }
                                    }
                                }
                            }
                        },
                    }
                }
            });
            Resources.Add("frameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = new DynamicResource("entryBackgroundColor")
                    }
                }
            });
            
            Resources.Add("borderThickness", 1.0);
            Resources.Add("baseBorderStyle", new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = BoxView.ColorProperty,
                        Value = new DynamicResource("secondaryColor")
                    }
                }
            });
            Resources.Add("horzBorderStyle", new Style(typeof(BoxView))
            {
                BasedOn = (Style)Resources["baseBorderStyle"],
                Setters =
                {
                    new Setter()
                    {
                        Property = VisualElement.HeightRequestProperty,
                        Value = Resources["borderThickness"]
                    }
                }
            });
            Resources.Add("topBorderStyle", new Style(typeof(BoxView))
            {
                BasedOn = (Style)Resources["horzBorderStyle"],
                Setters =
                {
                    new Setter()
                    {
                        Property = View.VerticalOptionsProperty, 
                        Value = LayoutOptions.Start
                    }
                }
            });
            Resources.Add("bottomBorderStyle", new Style(typeof(BoxView))
            {
                BasedOn = (Style)Resources["horzBorderStyle"],
                Setters =
                {
                    new Setter()
                    {
                        Property = View.VerticalOptionsProperty, Value = LayoutOptions.End
                    }
                }
            });
            Resources.Add("vertBorderStyle", new Style(typeof(BoxView))
            {
                BasedOn = (Style)Resources["baseBorderStyle"],
                Setters =
                {
                    new Setter()
                    {
                        Property = VisualElement.WidthRequestProperty,
                        Value = Resources["borderThickness"]
                    }
                }
            });
            Resources.Add("leftBorderStyle", new Style(typeof(BoxView))
            {
                BasedOn = (Style)Resources["vertBorderStyle"],
                Setters =
                {
                    new Setter()
                    {
                        Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start
                    }
                }
            });
            Resources.Add("rightBorderStyle", new Style(typeof(BoxView))
            {
                BasedOn = (Style)Resources["vertBorderStyle"],
                Setters =
                {
                    new Setter()
                    {
                        Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End
                    }
                }
            });
        }
    }
}
