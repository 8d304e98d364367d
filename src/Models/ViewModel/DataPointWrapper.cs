/*
 * Connects one datapoint type or subtype to the datapoint list of a communication object, as a
 * bindable selection flag. IsSelected starts as whether the list contains the datapoint. Writing
 * IsSelected adds the datapoint to the list or removes it, and CollectionChanged events on that
 * list update the flag when others change the list. The constructor subscribes to the list, and
 * Dispose unsubscribes and clears both references. Dispose therefore has to run for the list to
 * stop holding this wrapper.
 */
using Knx.Ets.Sdk;
using Knx.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Project;
using System.Collections.Specialized;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class DataPointWrapper : ViewModelBase
    {
        private bool _isSelected;
        private bool _disposed;

        public DataPointWrapper(ComObjectInstanceRef parentInstanceRef, DomObject datapoint)
        {
            ComObjectInstance = parentInstanceRef;
            DataPointType = datapoint;
            // The initial state mirrors the list's current contents, so a wrapper created for a
            // datapoint that is already assigned reads as selected.
            _isSelected = parentInstanceRef.DatapointTypes.Contains(datapoint);
            // The event handler keeps the list referencing this wrapper until Dispose removes it.
            parentInstanceRef.DatapointTypes.CollectionChanged += DatapointTypesOnCollectionChanged;
        }

        /// <summary>
        /// Only changes that involve this wrapper's datapoint affect the flag. NewItems is checked
        /// first, so an event listing the datapoint as both new and old sets it to selected.
        /// </summary>
        private void DatapointTypesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.NewItems != null && args.NewItems.Contains(DataPointType))
            {
                _isSelected = true;
                OnPropertyChanged("IsSelected");
            }
            else if (args.OldItems != null && args.OldItems.Contains(DataPointType))
            {
                _isSelected = false;
                OnPropertyChanged("IsSelected");
            }
        }

        private ComObjectInstanceRef ComObjectInstance { get; set; }
        private DomObject DataPointType { get; set; }

        /// <summary>
        /// Compares the datapoint's object size with the communication object's size. A subtype
        /// uses its parent type's size. Anything that is neither a type nor a subtype, including
        /// null after Dispose, returns false.
        /// </summary>
        public bool HasCorrectLength
        {
            get
            {
                var dataPointType = DataPointType as DatapointType;
                if (dataPointType != null)
                {
                    return dataPointType.ObjectSize == ComObjectInstance.ObjectSize;
                }

                var dataPointSubtype = DataPointType as DatapointSubtype;
                if (dataPointSubtype != null)
                {
                    return dataPointSubtype.Parent.ObjectSize == ComObjectInstance.ObjectSize;
                }

                return false;
            }
        }

        public string Text
        {
            get { return DataPointType != null ? DataPointType.ToString() : string.Empty; }
        }

        public bool IsSubType
        {
            // Also false once Dispose has cleared DataPointType.
            get { return DataPointType != null && DataPointType is DatapointSubtype; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Equal values are ignored, so no add, remove or notification happens.
                if (_isSelected != value)
                {
                    // The field is updated before the list is changed. Any CollectionChanged event
                    // raised by the add or remove then finds the flag already set and only calls
                    // OnPropertyChanged again.
                    _isSelected = value;

                    // A subtype goes to the subtype add or remove call. Every other datapoint is
                    // cast to DatapointType.
                    if (value)
                    {
                        if (IsSubType)
                        {
                            AddDatapointSubtypeToComObject((DatapointSubtype)DataPointType);
                        }
                        else
                        {
                            AddDatapointTypeToComObject((DatapointType)DataPointType);
                        }
                    }
                    else
                    {
                        if (IsSubType)
                        {
                            RemoveDatapointSubtypeFromComObject((DatapointSubtype)DataPointType);
                        }
                        else
                        {
                            RemoveDatapointTypeFromComObject((DatapointType)DataPointType);
                        }
                    }

                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public void AddDatapointTypeToComObject(DatapointType dpt)
        {
            // Each of these four methods does nothing once Dispose has cleared ComObjectInstance.
            if (ComObjectInstance != null)
            {
                ComObjectInstance.DatapointTypes.AddDatapointType(dpt);
            }
        }

        public void AddDatapointSubtypeToComObject(DatapointSubtype dpt)
        {
            if (ComObjectInstance != null)
            {
                ComObjectInstance.DatapointTypes.AddDatapointSubType(dpt);
            }
        }

        public void RemoveDatapointTypeFromComObject(DatapointType dpt)
        {
            if (ComObjectInstance != null)
            {
                // The remove calls take arrays, so a single datapoint is wrapped in a one-element
                // array.
                ComObjectInstance.DatapointTypes.RemoveDatapointTypes(new[] { dpt });
            }
        }

        public void RemoveDatapointSubtypeFromComObject(DatapointSubtype dpt)
        {
            if (ComObjectInstance != null)
            {
                ComObjectInstance.DatapointTypes.RemoveDatapointSubtypes(new[] { dpt });
            }
        }

        public override void Dispose()
        {
            // The _disposed guard makes a second call do nothing. Without it the second pass would
            // dereference the ComObjectInstance that the first pass set to null.
            if (!_disposed)
            {
                base.Dispose();
                ComObjectInstance.DatapointTypes.CollectionChanged -= DatapointTypesOnCollectionChanged;
                ComObjectInstance = null;
                DataPointType = null;
                _disposed = true;
            }
        }

    }
}
