/*
 * Chooses a DataTemplate from the item's StageStatus value. XAML sets one write-only property per
 * status, each storing its template in a dictionary, and SelectTemplate looks the item up there.
 * Items that are not a StageStatus, or statuses with no template set, get null, which leaves the
 * choice of template to WPF's default.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.RefereeLiteUI.Selectors
{
    public class StageStatusTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Filled only through the setters below; setting the same status twice keeps the last
        /// template.
        /// </summary>
        private readonly Dictionary<StageStatus, DataTemplate> _stageStatusTemplates;

        public StageStatusTemplateSelector() : base()
        {
            _stageStatusTemplates = new Dictionary<StageStatus, DataTemplate>();
        }

        public string Path { get; set; }

        public DataTemplate CreatedTemplates
        {
            set
            {
                _stageStatusTemplates[StageStatus.Создан] = value;
            }
        }

        public DataTemplate PreperTemplates
        {
            set
            {
                _stageStatusTemplates[StageStatus.Подготовка] = value;
            }
        }

        public DataTemplate RuningTemplates
        {
            set
            {
                _stageStatusTemplates[StageStatus.Выполняется] = value;
            }
        }

        public DataTemplate SummingTemplates
        {
            set
            {
                _stageStatusTemplates[StageStatus.Подведение] = value;
            }
        }

        public DataTemplate CompletedTemplates
        {
            set
            {
                _stageStatusTemplates[StageStatus.Завершен] = value;
            }
        }

        public DataTemplate CanceledTemplates
        {
            set
            {
                _stageStatusTemplates[StageStatus.Отменен] = value;
            }
        }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The as-cast yields null for null or for any other type, including a boxed int, so
            // only real StageStatus values are looked up.
            StageStatus? val = item as StageStatus?;
            if (val == null || !_stageStatusTemplates.ContainsKey(val.Value))
                return null;

            return _stageStatusTemplates[val.Value];
        }
    }
}
