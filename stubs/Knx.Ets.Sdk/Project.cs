// Stand-in for the ETS SDK: the project data that ETS hands to the plug-in, plain classes that a host or a test fills.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.MasterData;

namespace Knx.Ets.Sdk
{
    public class DomObject
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name ?? Id ?? base.ToString();
        }
    }

    public class KnxMasterData
    {
        public List<DatapointType> DatapointTypes { get; } = new List<DatapointType>();
    }

    public class Root
    {
        public KnxMasterData KnxMasterData { get; } = new KnxMasterData();

        /// <summary>The bus link to one device; here a plain gateway stand-in.</summary>
        public Network.DeviceManagement CreateDeviceManagement(Project.Device device, bool connectionless)
        {
            // Both arguments are ignored, and each call gives a new, unconnected link. In the ETS
            // SDK the link is made for the given device.
            return new Network.DeviceManagement();
        }
    }
}

namespace Knx.Ets.Sdk.Project
{
    public class AddinData
    {
        public string Id { get; set; }
        public byte[] Data { get; set; }
    }

    public class AddinDataCollection : List<AddinData>
    {
        public AddinData this[string id] => this.First(d => d.Id == id);

        public void Add(string id, byte[] data)
        {
            Add(new AddinData { Id = id, Data = data });
        }

        public void Delete(AddinData data)
        {
            Remove(data);
        }
    }

    public class Project : DomObject
    {
        public AddinDataCollection AddinData { get; } = new AddinDataCollection();
        public Root Root { get; set; } = new Root();
    }

    public class Device : DomObject, INotifyPropertyChanged
    {
        private CompletionStatus completionStatus;

        public event PropertyChangedEventHandler PropertyChanged;

        public string IndividualAddressString { get; set; }
        public string Comment { get; set; }
        public Project ParentProject { get; set; }
        public Root Root => ParentProject?.Root;

        public CompletionStatus CompletionStatus
        {
            get { return completionStatus; }
            set
            {
                completionStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CompletionStatus)));
            }
        }

        public int ReadMaxApduLength { get; set; }
        public List<ModuleInstance> ModuleInstances { get; } = new List<ModuleInstance>();
        public List<ParameterInstanceRef> ParameterInstanceRefs { get; } = new List<ParameterInstanceRef>();
        public List<ComObjectInstanceRef> ComObjectInstanceRefs { get; } = new List<ComObjectInstanceRef>();
    }

    public class ModuleDef : DomObject
    {
    }

    public class ModuleInstance : DomObject
    {
        public ModuleDef ModuleDef { get; set; } = new ModuleDef();
        public List<ModuleArgument> ModuleArguments { get; } = new List<ModuleArgument>();
        public List<ParameterInstanceRef> ParameterInstanceRefs { get; } = new List<ParameterInstanceRef>();
    }

    public class ModuleArgument : DomObject
    {
        public object Value { get; set; }
    }

    public class ParameterInstanceRef : DomObject
    {
        public object Value { get; set; }
        public bool IsActive { get; set; }
    }

    public class DatapointTypeCollection : ObservableCollection<DomObject>
    {
        public void AddDatapointType(DatapointType dpt)
        {
            Add(dpt);
        }

        public void AddDatapointSubType(DatapointSubtype dpst)
        {
            Add(dpst);
        }

        public void RemoveDatapointTypes(IEnumerable<DatapointType> dpts)
        {
            foreach (var dpt in dpts.ToList())
            {
                Remove(dpt);
            }
        }

        public void RemoveDatapointSubtypes(IEnumerable<DatapointSubtype> dpsts)
        {
            foreach (var dpst in dpsts.ToList())
            {
                Remove(dpst);
            }
        }
    }

    public class ComObjectInstanceRef : DomObject
    {
        public int ObjectSize { get; set; }
        public DatapointTypeCollection DatapointTypes { get; } = new DatapointTypeCollection();
    }
}

namespace Knx.Ets.Sdk.MasterData
{
    public class DatapointType : DomObject
    {
        public int ObjectSize { get; set; }
        public List<DatapointSubtype> DatapointSubtypes { get; } = new List<DatapointSubtype>();
    }

    public class DatapointSubtype : DomObject
    {
        public DatapointType Parent { get; set; }
    }
}

namespace Knx.Ets.Common.Types
{
    public enum ObjectType
    {
        None
    }
}

namespace Knx.Ets.Common.Types.Enumerations
{
    public enum CompletionStatus
    {
        Undefined,
        Editing,
        FinishedDesign,
        FinishedCommissioning
    }
}
