/*
 * A gallery tile control that holds one image path and shows the part after the last '/' as its
 * name. Both values are dependency properties whose CLR setters also raise PropertyChanged.
 * Dispose detaches the tile from a WrapPanel parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.Galery
{
    public partial class UForm_GaleryFile : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty FilePathProperty =
        DependencyProperty.Register("FilePath", typeof(string), typeof(UForm_GaleryFile), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty FileNameProperty =
        DependencyProperty.Register("FileName", typeof(string), typeof(UForm_GaleryFile), new PropertyMetadata(string.Empty));
        public event PropertyChangedEventHandler PropertyChanged;
        public string FilePath
        {
            get => (string)GetValue(FilePathProperty);
            set
            {
                SetValue(FilePathProperty, value);
                // PropertyChanged is raised only when this CLR setter runs. Code that calls
                // SetValue on FilePathProperty directly, as WPF bindings do, skips it. The same
                // applies to FileName.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FilePath)));
            }
        }
        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set
            {
                SetValue(FileNameProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FileName)));
            }
        }
        public UForm_GaleryFile(string ImagePath)
        {
            InitializeComponent();
            FilePath = ImagePath;
            // Splits on '/' only. For "shots/a/b.png" the name is "b.png", while a path that uses
            // only '\' keeps the whole string. ImagePath must be non-null, or Split throws.
            FileName = ImagePath.Split('/').Last();
        }
        /// <summary>
        /// Removal happens only when the parent is a WrapPanel. Under any other parent, or with no
        /// parent, the call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (Parent is WrapPanel)
            {
                (Parent as WrapPanel).Children.Remove(this);
            }
        }
    }
}
