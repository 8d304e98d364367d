/*
 * Wraps an ETS SDK Device for binding. It exposes the device's parameter references, filtered to
 * the active ones, and its communication object references as collection views, and it re-raises
 * the device's CompletionStatus changes. When the current item of the communication object view
 * changes, it rebuilds a list of DataPointWrapper objects, one for each datapoint type and subtype
 * in the project master data, shown only where HasCorrectLength holds. Replacing that list
 * disposes the old wrappers. Dispose detaches the device and view handlers in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Knx.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Project;
using Knx.Ets.Sdk;
using Knx.Ets.Common.Types.Enumerations;
using System.Windows.Data;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class DeviceWrapper : ViewModelBase
    {
        private readonly Device _device;
        private readonly CollectionViewSource _parameterRefViewSource;
        private readonly CollectionViewSource _comObjectSource;

        private IEnumerable<DataPointWrapper> _dataPointTypes;

        public DeviceWrapper(Device device)
        {
            _device = device;
            // Before wiring any events, the constructor hands the device to
            // DcaAppMain.SetNowDevice.
            DcaAppMain.SetNowDevice(device);
            _device.PropertyChanged += DeviceOnPropertyChanged;
            _parameterRefViewSource = new CollectionViewSource { Source = _device.ParameterInstanceRefs };
            _parameterRefViewSource.Filter += OnParameterRefViewSourceOnFilter;
            _comObjectSource = new CollectionViewSource { Source = _device.ComObjectInstanceRefs };
            _comObjectSource.View.CurrentChanged += ActiveComObjectRefChanged;
        }

        void DeviceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only CompletionStatus is forwarded; other device property changes are not re-raised
            // on the wrapper.
            if (propertyChangedEventArgs.PropertyName == "CompletionStatus")
            {
                OnPropertyChanged("CompletionStatus");
            }
        }

        void ActiveComObjectRefChanged(object sender, EventArgs eventArgs)
        {
            var coInstance = ActiveComObjects.CurrentItem as ComObjectInstanceRef;
            // A null current item, meaning nothing is selected or the item is of another type,
            // leaves the previous DatapointTypes list in place.
            if (coInstance != null)
            {
                // ToList builds the wrappers once. The DatapointTypes setter later enumerates the
                // stored sequence to dispose it, and with a lazy query that enumeration would
                // create fresh wrappers instead of disposing these ones. For example, two types
                // with three subtypes each give eight wrappers.
                DatapointTypes = _device.Root.KnxMasterData.DatapointTypes.SelectMany(GetDataPointTypes)
                    .Select(
                        dpst => new DataPointWrapper(coInstance, dpst))
                    .ToList();
                // The filter goes on the list's default view, which a binding to DatapointTypes
                // uses, so entries without HasCorrectLength stay hidden.
                CollectionViewSource.GetDefaultView(DatapointTypes).Filter = o => ((DataPointWrapper)o).HasCorrectLength;
            }
        }

        /// <summary>
        /// Flattens a type and its subtypes into one sequence, with the parent type first.
        /// </summary>
        IEnumerable<DomObject> GetDataPointTypes(DatapointType dpt)
        {
            yield return dpt;
            foreach (var dptSubtype in dpt.DatapointSubtypes)
            {
                yield return dptSubtype;
            }
        }

        public string DisplayName
        {
            get
            {
                return _device == null ? String.Empty : _device.ToString();
            }
        }

        public CompletionStatus CompletionStatus
        {
            get
            {
                return _device == null ? default(CompletionStatus) : _device.CompletionStatus;
            }
        }

        void OnParameterRefViewSourceOnFilter(object sender, FilterEventArgs args)
        {
            args.Accepted = ((ParameterInstanceRef)args.Item).IsActive;
        }

        public ICollectionView ParameterRef
        {
            get
            {
                return _parameterRefViewSource == null ? null : _parameterRefViewSource.View;
            }
        }

        public ICollectionView ActiveComObjects
        {
            get
            {
                return _comObjectSource == null ? null : _comObjectSource.View;
            }
        }

        public IEnumerable<DataPointWrapper> DatapointTypes
        {
            get { return _dataPointTypes; }
            set
            {
                // Assigning the same list again does nothing, so its wrappers are not disposed
                // while they are still shown.
                if (!ReferenceEquals(_dataPointTypes, value))
                {
                    if (_dataPointTypes != null)
                    {
                        foreach (var dataPointWrapper in _dataPointTypes)
                        {
                            dataPointWrapper.Dispose();
                        }
                    }
                    _dataPointTypes = value;
                    OnPropertyChanged("DatapointTypes");
                }
            }
        }

        public override void Dispose()
        {
            // The setter disposes the held datapoint wrappers.
            DatapointTypes = null;
            // This runs after DatapointTypes is cleared and before base.Dispose. The order lets
            // the DatapointTypes notification still reach listeners before the base class drops
            // them.
            _device.PropertyChanged -= DeviceOnPropertyChanged;
            _comObjectSource.View.CurrentChanged -= ActiveComObjectRefChanged;
            base.Dispose();
        }
    }
}
