// Stand-in for Play Games saved games (GooglePlayGames.BasicApi.SavedGame): files kept in memory, open only when signed in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success,
		AuthenticationError,
		BadInputError,
		TimeoutError,
		InternalError
	}

	public delegate void ConflictCallback(IConflictResolver _resolver, ISavedGameMetadata _original, byte[] _originalData, ISavedGameMetadata _unmerged, byte[] _unmergedData);

	public interface IConflictResolver
	{
		void ChooseMetadata(ISavedGameMetadata _chosen);
	}

	public interface ISavedGameMetadata
	{
		TimeSpan TotalTimePlayed { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		public TimeSpan? UpdatedPlayedTime { get; private set; }

		public class Builder
		{
			TimeSpan? m_playedTime;
			public Builder WithUpdatedPlayedTime(TimeSpan _time) { m_playedTime = _time; return this; }
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedPlayedTime = m_playedTime }; }
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithManualConflictResolution(string _filename, DataSource _source, bool _prefetch, ConflictCallback _conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> _completed);
		void ReadBinaryData(ISavedGameMetadata _metadata, Action<SavedGameRequestStatus, byte[]> _completed);
		void CommitUpdate(ISavedGameMetadata _metadata, SavedGameMetadataUpdate _update, byte[] _data, Action<SavedGameRequestStatus, ISavedGameMetadata> _completed);
		void Delete(ISavedGameMetadata _metadata);
	}

	// One device only, so there is never a conflict to resolve.
	public class MemorySavedGameClient : ISavedGameClient
	{
		class SavedFile : ISavedGameMetadata
		{
			public string name;
			public byte[] data = new byte[0];
			public TimeSpan TotalTimePlayed { get; set; }
			public DateTime LastModifiedTimestamp { get; set; }
		}

		readonly Dictionary<string, SavedFile> m_files = new Dictionary<string, SavedFile>();

		/// <summary>
		/// _source, _prefetch and _conflictCallback are ignored in this stub, and the answer comes
		/// at once inside this call.
		/// </summary>
		public void OpenWithManualConflictResolution(string _filename, DataSource _source, bool _prefetch, ConflictCallback _conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> _completed)
		{
			if (!Social.localUser.authenticated)
			{
				_completed(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			SavedFile file;
			if (!m_files.TryGetValue(_filename, out file))
				m_files[_filename] = file = new SavedFile { name = _filename, LastModifiedTimestamp = DateTime.Now };
			_completed(SavedGameRequestStatus.Success, file);
		}

		// The data comes back over the network: its answer arrives in a later frame.
		public void ReadBinaryData(ISavedGameMetadata _metadata, Action<SavedGameRequestStatus, byte[]> _completed)
		{
			byte[] data = ((SavedFile)_metadata).data;
			EngineLoop.later(() => _completed(SavedGameRequestStatus.Success, data));
		}

		/// <summary>
		/// The write is kept in memory and answered at once inside this call, whereas the real
		/// client writes to the server and replies asynchronously.
		/// </summary>
		public void CommitUpdate(ISavedGameMetadata _metadata, SavedGameMetadataUpdate _update, byte[] _data, Action<SavedGameRequestStatus, ISavedGameMetadata> _completed)
		{
			SavedFile file = (SavedFile)_metadata;
			file.data = _data;
			file.TotalTimePlayed = _update.UpdatedPlayedTime ?? file.TotalTimePlayed;
			file.LastModifiedTimestamp = DateTime.Now;
			_completed(SavedGameRequestStatus.Success, file);
		}

		public void Delete(ISavedGameMetadata _metadata)
		{
			m_files.Remove(((SavedFile)_metadata).name);
		}
	}
}
