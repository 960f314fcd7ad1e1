/*
 * Backs the tool selection dialog. It holds the operation being edited and the parts of
 * op_tool_select, split into a selection rule, a fixed diameter and a diameter coefficient. Three
 * switches show or hide the pilot operation number, fixed diameter and coefficient inputs. Every
 * setter here raises PropertyChanged even when the value is unchanged.
 */
using QuaraRia.Models;
using System.ComponentModel;
using System.Windows;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 工具選択ダイアログ: 編集する工程と、op_tool_selectを分解した値
    /// </summary>
    public class DialogOpToolSelectViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts as a new DefineOpTool, so binding paths through it do not hit null before a
        /// caller assigns the edited operation. Its setter raises no PropertyChanged.
        /// </summary>
        public DefineOpTool defineOpTool { get; set; } = new DefineOpTool();

        private EnumOpToolSelectType _selectType;
        public EnumOpToolSelectType selectType { get => _selectType; set { _selectType = value; OnPropertyChanged("selectType"); } }

        private double _fixedToolDiam;
        public double fixedToolDiam { get => _fixedToolDiam; set { _fixedToolDiam = value; OnPropertyChanged("fixedToolDiam"); } }

        private double _coeffToolDiam;
        public double coeffToolDiam { get => _coeffToolDiam; set { _coeffToolDiam = value; OnPropertyChanged("coeffToolDiam"); } }

        // 表示切替はboolで持ち、Visibilityは計算で返す(Monoで読み込めるように)
        private bool _isPilotOpNum;
        private bool _isFixedToolDiam;
        private bool _isCoeffToolDiam;

        public Visibility VisPilotOpNum
        {
            get => _isPilotOpNum ? Visibility.Visible : Visibility.Collapsed;
            // Any value other than Visible, including Hidden, is stored as false and read back as
            // Collapsed.
            set { _isPilotOpNum = value == Visibility.Visible; OnPropertyChanged("VisPilotOpNum"); }
        }

        public Visibility VisFixedToolDiam
        {
            get => _isFixedToolDiam ? Visibility.Visible : Visibility.Collapsed;
            set { _isFixedToolDiam = value == Visibility.Visible; OnPropertyChanged("VisFixedToolDiam"); }
        }

        public Visibility VisCoeffToolDiam
        {
            get => _isCoeffToolDiam ? Visibility.Visible : Visibility.Collapsed;
            set { _isCoeffToolDiam = value == Visibility.Visible; OnPropertyChanged("VisCoeffToolDiam"); }
        }
    }
}
