-- The backup manifest of one source volume: embedded in BrateTix as resource "105.SCRIPT", run by
-- BackupManifest.Create() when the manifest file is new. Directory and file names compare with
-- the NVARCHAR_NOCASE collation that ManifestManager registers.
CREATE TABLE [Directories] ([DirectoryID] INTEGER PRIMARY KEY AUTOINCREMENT, [ParentDirectoryID] INTEGER NOT NULL, [DirectoryName] NVARCHAR(255) NOT NULL COLLATE NVARCHAR_NOCASE, CONSTRAINT [IDX_Directory] UNIQUE ([ParentDirectoryID], [DirectoryName]));
CREATE TABLE [Files] ([FileID] INTEGER PRIMARY KEY AUTOINCREMENT, [DirectoryID] INTEGER NOT NULL, [FileName] NVARCHAR(255) NOT NULL COLLATE NVARCHAR_NOCASE, [Instance] INTEGER NOT NULL DEFAULT (0));
CREATE INDEX [Idx_Files] ON [Files] ([DirectoryID], [FileName]);
CREATE TABLE [FileDestinations] ([FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), [Modified] INTEGER NOT NULL DEFAULT (0), [Copied] DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, CONSTRAINT [PK_FileDestinations] PRIMARY KEY ([FileID], [DirectoryID]));
CREATE TABLE [ErrorFiles] ([FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), [HRESULT] INTEGER NOT NULL DEFAULT (0), [Failed] DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, CONSTRAINT [PK_ErrorFiles] PRIMARY KEY ([FileID], [DirectoryID]));
CREATE TABLE [ShadowCopyFiles] ([FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [InitialBackup] BIT NOT NULL DEFAULT (0), CONSTRAINT [PK_ShadowCopyFiles] PRIMARY KEY ([FileID], [DirectoryID]));
CREATE TABLE [FileErrors] ([ID] INTEGER NOT NULL, [ErrorCode] INTEGER NOT NULL);
CREATE TABLE [Users] ([UserID] INTEGER PRIMARY KEY AUTOINCREMENT, [UserName] NVARCHAR(255) NOT NULL COLLATE NVARCHAR_NOCASE, CONSTRAINT [IDX_UserName] UNIQUE ([UserName]));
CREATE TABLE [Tallied] ([TalliedID] INTEGER PRIMARY KEY, [Categories] INTEGER NOT NULL DEFAULT (0));
CREATE TABLE [Document] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_Document] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [DocumentTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [Document] GROUP BY [DirectoryID], [UserID];
CREATE TABLE [Mail] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_Mail] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [MailTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [Mail] GROUP BY [DirectoryID], [UserID];
CREATE TABLE [Movie] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_Movie] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [MovieTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [Movie] GROUP BY [DirectoryID], [UserID];
CREATE TABLE [Music] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_Music] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [MusicTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [Music] GROUP BY [DirectoryID], [UserID];
CREATE TABLE [Other] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_Other] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [OtherTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [Other] GROUP BY [DirectoryID], [UserID];
CREATE TABLE [Picture] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_Picture] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [PictureTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [Picture] GROUP BY [DirectoryID], [UserID];
CREATE TABLE [FileFolder] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_FileFolder] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [FileFolderTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [FileFolder] GROUP BY [DirectoryID], [UserID];
CREATE TABLE [FileFolderTally] ([UserID] INTEGER NOT NULL, [FileID] INTEGER NOT NULL, [DirectoryID] INTEGER NOT NULL, [Bytes] INTEGER NOT NULL DEFAULT (0), CONSTRAINT [PK_FileFolderTally] PRIMARY KEY ([UserID], [FileID], [DirectoryID]));
CREATE VIEW [FileFolderTallyTotals] AS SELECT [DirectoryID], [UserID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [FileFolderTally] GROUP BY [DirectoryID], [UserID];
CREATE VIEW [ErrorTotals] AS SELECT [DirectoryID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [ErrorFiles] GROUP BY [DirectoryID];
CREATE VIEW [BackupTotals] AS SELECT [DirectoryID], COUNT(1) AS [Count], SUM([Bytes]) AS [Bytes] FROM [FileDestinations] GROUP BY [DirectoryID];
-- A file's rows go with its Files row.
CREATE TRIGGER [Files_Delete] AFTER DELETE ON [Files] BEGIN DELETE FROM [FileDestinations] WHERE [FileID] = OLD.[FileID]; DELETE FROM [ErrorFiles] WHERE [FileID] = OLD.[FileID]; DELETE FROM [ShadowCopyFiles] WHERE [FileID] = OLD.[FileID]; DELETE FROM [FileErrors] WHERE [ID] = OLD.[FileID]; DELETE FROM [Document] WHERE [FileID] = OLD.[FileID]; DELETE FROM [Mail] WHERE [FileID] = OLD.[FileID]; DELETE FROM [Movie] WHERE [FileID] = OLD.[FileID]; DELETE FROM [Music] WHERE [FileID] = OLD.[FileID]; DELETE FROM [Other] WHERE [FileID] = OLD.[FileID]; DELETE FROM [Picture] WHERE [FileID] = OLD.[FileID]; DELETE FROM [FileFolder] WHERE [FileID] = OLD.[FileID]; DELETE FROM [FileFolderTally] WHERE [FileID] = OLD.[FileID]; END;
