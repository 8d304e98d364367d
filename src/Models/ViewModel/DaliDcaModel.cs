/*
 * Exposes a project's devices and its project notes to the view. The constructor wraps each device
 * in a DeviceWrapper, and Dispose later disposes those same wrappers. The notes live as UTF-8
 * bytes in the project's add-in data under DcaAppMain.ProjectNotesId. Clear, the getter and the
 * setter each delete, read or re-add that one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Data;
using Knx.Ets.Sdk.Project;
using System.Text;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    /// <summary>
    /// Dali dca viewmodel
    /// </summary>
    public class DaliDcaModel : ViewModelBase
    {
        private readonly Func<string> _getTitle;
        private readonly IEnumerable<DeviceWrapper> _devices;
        private readonly Project _project;

        public DaliDcaModel(IEnumerable<Device> devices, Func<string> getTitle, Project project)
        {
            _getTitle = getTitle;
            _project = project;
            // ToList materialises the wrappers once. Devices and Dispose then work on the same
            // instances, and the lazy Select is not rerun to create new ones.
            _devices = devices.Select(device => new DeviceWrapper(device)).ToList();
            // The raw devices are also published through a static field of GlobalDataModel, where
            // other code can reach them.
            Models.Model.GlobalDataModel.devices = devices;
            // Selects the first wrapper in the default collection view of the list, so a bound
            // list opens with an item current.
            CollectionViewSource.GetDefaultView(_devices).MoveCurrentToFirst();
        }

        public string Title
        {
            get
            {
                // The delegate runs on every read, so the title always reflects its source at that
                // moment.
                return _getTitle();
            }
        }

        private ICommand _clear;

        /// <summary>
        /// Deletes the notes entry and ignores any exception, such as a missing entry. The finally
        /// block still calls OnPropertyChanged for ProjectNotes, so the view refreshes either way.
        /// </summary>
        public ICommand Clear { get { return _clear ?? (_clear = new RelayCommand(o => { try { AddinData addinData = _project.AddinData[DcaAppMain.ProjectNotesId]; _project.AddinData.Delete(addinData); } catch (Exception) { } finally { OnPropertyChanged("ProjectNotes"); } })); } }

        public string ProjectNotes
        {
            get
            {
                // If the entry's Data is null the result is an empty string. If any exception
                // occurs, for example when the entry is absent, the getter falls through to null.
                try { return _project.AddinData[DcaAppMain.ProjectNotesId].Data != null ? Encoding.UTF8.GetString(_project.AddinData[DcaAppMain.ProjectNotesId].Data) : string.Empty; } catch (Exception) { }
                return null;
            }

            set
            {
                // The notes are rewritten only when the text actually changes. The old entry is
                // deleted first, if there is one, and the new one added in finally.
                if (!string.Equals(ProjectNotes, value))
                {
                    try { AddinData addinData = _project.AddinData[DcaAppMain.ProjectNotesId]; _project.AddinData.Delete(addinData); } catch (Exception) { }
                    finally { _project.AddinData.Add(DcaAppMain.ProjectNotesId, Encoding.UTF8.GetBytes(value)); OnPropertyChanged("ProjectNotes"); }
                }
            }
        }

        /// <summary>
        /// Each wrapper here is disposed by Dispose below.
        /// </summary>
        public IEnumerable<DeviceWrapper> Devices { get { return _devices; } }

        public override void Dispose()
        {
            foreach (var device in _devices)
            {
                device.Dispose();
            }
            base.Dispose();
        }
    }
}
