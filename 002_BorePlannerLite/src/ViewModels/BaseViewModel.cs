using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// Common base of the view models: raises PropertyChanged for bound values.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Base of the pages that pick a machine and one of its rods (rig setup, bore setup).
    /// </summary>
    public abstract class MachineAndRodViewModel : BaseViewModel
    {
        protected readonly DrillingEquipmentService _drillingEquipmentService;
        private Machine selectedMachine;
        private List<Rod> rodList = new List<Rod>();

        protected MachineAndRodViewModel(DrillingEquipmentService drillingEquipmentService)
        {
            _drillingEquipmentService = drillingEquipmentService;
            MachineList = drillingEquipmentService.FindMachines().ToList();
        }

        public List<Machine> MachineList { get; }

        /// <summary>
        /// Choosing another machine lists its rods, picks the first and calls MachineChanged. A
        /// null from a picker whose list is being replaced keeps the current choice.
        /// </summary>
        public Machine SelectedMachine
        {
            get => selectedMachine;
            set
            {
                if (value == null)
                {
                    return;
                }
                var changed = value != selectedMachine;
                selectedMachine = value;
                OnPropertyChanged();
                if (changed)
                {
                    RodList = _drillingEquipmentService.FindRods(value).ToList();
                    SelectedRod = RodList.FirstOrDefault();
                    MachineChanged(value);
                }
            }
        }

        public List<Rod> RodList { get => rodList; private set => SetProperty(ref rodList, value); }

        public abstract Rod SelectedRod { get; set; }

        protected virtual void MachineChanged(Machine machine)
        {
        }
    }
}
