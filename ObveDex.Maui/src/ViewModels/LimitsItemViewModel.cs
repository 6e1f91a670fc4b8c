/*
 * Holds a minimum, a maximum and a step as bindable numbers; each setter stores the value and
 * calls OnPropertyChanged only when it differs from the current one.
 */
namespace ObveDex.Maui.ViewModels
{
    public class LimitsItemViewModel : BaseViewModel
    {
        private double min;
        private double max;
        private double step;

        public double Min
        {
            get => this.min;
            set
            {
                // Plain double equality: NaN never equals itself, so assigning NaN again still
                // notifies, while 0.0 and -0.0 count as equal and raise nothing.
                if (this.min == value)
                {
                    return;
                }

                this.min = value;
                OnPropertyChanged(nameof(Min));
            }
        }

        public double Max
        {
            get => this.max;
            set
            {
                if (this.max == value)
                {
                    return;
                }

                this.max = value;
                OnPropertyChanged(nameof(Max));
            }
        }

        public double Step
        {
            get => this.step;
            set
            {
                if (this.step == value)
                {
                    return;
                }

                this.step = value;
                OnPropertyChanged(nameof(Step));
            }
        }
    }
}
