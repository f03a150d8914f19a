/*
 * Loads and saves one named cloud save slot through the Play Games saved-game client. LoadGameData
 * opens the slot, and OnSavedGameOpened caches its metadata and reads its contents. The bytes, or
 * null on any failure, arrive on the stream that LoadGameData returned. Save writes against the
 * cached metadata and opens the slot first if none is cached. Each successful write replaces that
 * metadata.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UniRx;
using System;

public class PlayServicesStorage : MonoBehaviour {
    
	const string kBlob_1_name = "bunnyRunBlob1";

	// Private
	ISavedGameMetadata _savedGame = null;
	/// <summary>
	/// Every load shares this subject, so a subscriber also sees the results of later loads and
	/// must subscribe before the callbacks arrive.
	/// </summary>
	Subject<byte[]> _gameLoaded = new Subject<byte[]>();

	// Use this for initialization
	void Start()
	{
	}

    public IObservable<byte[]> LoadGameData()
    {
        Open(kBlob_1_name);

		return _gameLoaded.AsObservable();
    }

	void Open(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> onOpened = null)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		
		// Conflicting versions resolve to the one with the longest playtime, and the data may come
		// from the local cache or from the network.
		savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseLongestPlaytime, onOpened ?? OnSavedGameOpened);
	}

	public void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			_savedGame = game;
			Load();
		}
		else
		{
			_gameLoaded.OnNext(null);
		}
	}

	void Load()
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

		savedGameClient.ReadBinaryData(_savedGame, OnSavedGameDataRead);
	}

	public void OnSavedGameDataRead(SavedGameRequestStatus status, byte [] data)
	{
		if (status == SavedGameRequestStatus.Success)
		{
            _gameLoaded.OnNext(data);
        }
        else
		{
            _gameLoaded.OnNext(null);
        }
	}

	public void Save(byte[] savedData)
	{
		// With no saved game open yet, as after a sign-in from the login panel, it is opened first.
		if (_savedGame == null)
		{
			Open(kBlob_1_name, (status, game) => {
				if (status == SavedGameRequestStatus.Success)
				{
					_savedGame = game;
					// With the metadata now cached, the second call takes the commit path. A
					// failed open writes nothing and reports nothing.
					Save(savedData);
				}
			});
			return;
		}

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        builder = builder.WithUpdatedDescription("Saved game at " + DateTime.Now);
        SavedGameMetadataUpdate updatedMetadata = builder.Build();
		
        // commit data in blind to the cloud
        savedGameClient.CommitUpdate(_savedGame, updatedMetadata, savedData, OnSavedGameWritten);
	}

	public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			// Keeping the returned metadata lets the next Save commit against the latest version.
			_savedGame = game;
		}
	}

	public void Delete(string filename = kBlob_1_name)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		
		Open(filename, (status, game) => {
			if (status == SavedGameRequestStatus.Success)
				savedGameClient.Delete(game);
		});
	}
}
