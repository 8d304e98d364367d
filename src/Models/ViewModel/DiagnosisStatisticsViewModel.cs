/*
 * Holds diagnosis counts and percentages for one channel: overall totals and faults, and the same
 * figures for lamps and for amperites, each as a float. Setters raise PropertyChanged only when
 * the value actually changes, using exact float equality, so assigning an equal value causes no
 * refresh. None of the percentages is computed here; callers set them along with the counts they
 * come from. Clone gives a shallow copy that can serve as a snapshot.
 */
namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class DiagnosisStatisticsViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain auto-property, so changing Channel raises no notification. A bound view keeps
        /// showing the old channel until something else refreshes it.
        /// </summary>
        public string Channel { get; set; }

        private float total;
        public float Total
        {
            get
            {
                return total;
            }
            set
            {
                // The comparison is exact, so a recomputed value that differs only in the last bit
                // of the float still counts as a change and is notified.
                if (total != value)
                {
                    total = value;
                    OnPropertyChanged("Total");
                }
            }
        }

        private float faultCount;
        public float FaultCount
        {
            get
            {
                return faultCount;
            }
            set
            {
                if (faultCount != value)
                {
                    faultCount = value;
                    OnPropertyChanged("FaultCount");
                }
            }
        }

        /// <summary>
        /// Stored exactly as given. Whether a caller passes a ratio or a value from 0 to 100 is not
        /// checked here.
        /// </summary>
        private float totalPercent;
        public float TotalPercent
        {
            get
            {
                return totalPercent;
            }
            set
            {
                if (totalPercent != value)
                {
                    totalPercent = value;
                    OnPropertyChanged("TotalPercent");
                }
            }
        }

        private float lampTotal;
        public float LampTotal
        {
            get
            {
                return lampTotal;
            }
            set
            {
                if (lampTotal != value)
                {
                    lampTotal = value;
                    OnPropertyChanged("LampTotal");
                }
            }
        }

        private float lampFaultCount;
        public float LampFaultCount
        {
            get
            {
                return lampFaultCount;
            }
            set
            {
                if (lampFaultCount != value)
                {
                    lampFaultCount = value;
                    OnPropertyChanged("LampFaultCount");
                }
            }
        }

        private float lampPercent;
        public float LampPercent
        {
            get
            {
                return lampPercent;
            }
            set
            {
                if (lampPercent != value)
                {
                    lampPercent = value;
                    OnPropertyChanged("LampPercent");
                }
            }
        }

        private float amperiteTotal;
        public float AmperiteTotal
        {
            get
            {
                return amperiteTotal;
            }
            set
            {
                if (amperiteTotal != value)
                {
                    amperiteTotal = value;
                    OnPropertyChanged("AmperiteTotal");
                }
            }
        }

        private float amperiteFaultCount;
        public float AmperiteFaultCount
        {
            get
            {
                return amperiteFaultCount;
            }
            set
            {
                if (amperiteFaultCount != value)
                {
                    amperiteFaultCount = value;
                    OnPropertyChanged("AmperiteFaultCount");
                }
            }
        }

        private float amperiteFaultPercent;
        public float AmperiteFaultPercent
        {
            get
            {
                return amperiteFaultPercent;
            }
            set
            {
                if (amperiteFaultPercent != value)
                {
                    amperiteFaultPercent = value;
                    OnPropertyChanged("AmperiteFaultPercent");
                }
            }
        }
        /// <summary>
        /// MemberwiseClone copies every field, including the PropertyChanged backing field. The
        /// copy therefore starts with the same subscribers as the original and notifies them when
        /// its own properties change. Later changes to the values of either object do not affect
        /// the other.
        /// </summary>
        public DiagnosisStatisticsViewModel Clone()
        {
            return (DiagnosisStatisticsViewModel)this.MemberwiseClone();
        }
    }
}
