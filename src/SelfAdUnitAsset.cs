/// <summary>
/// Tracks one ad picture. FetchPicture uses the cached file when AssetDownloader has one and
/// downloads it otherwise; in both cases it replaces assetUrl with the local path before setting
/// isLoaded. A download finishes later in a callback, so until then assetUrl stays remote and
/// isLoaded stays false.
/// </summary>
public class SelfAdUnitAsset{
	public string assetName;
	public string assetUrl;
	public int priority;

	public SelfAdUnitAsset(){
		this.isLoaded = false;
	}

	public bool isLoaded{
		private set;
		get;
	}

	public void FetchPicture(){
		string filePath = Singleton<AssetDownloader>.Instance.GetCachedAssetFilePath(this.assetUrl);
		if (string.IsNullOrEmpty (filePath)) {
			Singleton<AssetDownloader> .Instance.DownloadFile (this.assetUrl, 2.5f, 1, delegate(string localSavePath) {
				this.assetUrl = localSavePath;
				this.isLoaded = true;
			});
		} else {
			this.assetUrl = filePath;
			this.isLoaded = true;
		}
	}
}
