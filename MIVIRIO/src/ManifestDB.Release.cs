using System;

namespace MIVIRIO
{
    public abstract partial class ManifestDB
    {
        /// <summary>
        /// Disposes the prepared commands, so a manifest opened again prepares them anew.
        /// </summary>
        protected virtual void ReleaseManifest()
        {
            Object[] commands = { _commandGetDirectories, _commandDirectoryIDSelect, _commandDirectoryInsert, _commandDirectoryDelete,
                _commandDirectoryIDsSelect, _commandDirectoryFilesDelete, _commandDirectoryPathSelect, _commandDirectoriesSelect,
                _commandDirectoryFilesSelect, _commandGetFiles, _commandFileDelete, _commandFileIDSelect, _commandFileErrorDelete,
                _commandFileErrorsDelete, _commandFileErrorInsert, _commandIdentity };
            for (int i = 0; i < commands.Length; i++)
                DisposeOf(ref commands[i]);
            _commandGetDirectories = _commandDirectoryIDSelect = _commandDirectoryInsert = _commandDirectoryDelete = null;
            _commandDirectoryIDsSelect = _commandDirectoryFilesDelete = _commandDirectoryPathSelect = _commandDirectoriesSelect = null;
            _commandDirectoryFilesSelect = _commandGetFiles = _commandFileDelete = _commandFileIDSelect = _commandFileErrorDelete = null;
            _commandFileErrorsDelete = _commandFileErrorInsert = _commandIdentity = null;
        }
    }
}
