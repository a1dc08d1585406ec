/*
 * Holds the image folder and the storage cleanup thresholds, which default to 2 GB and 100 shots.
 */
using Newtonsoft.Json;

namespace Lanviza.Config
{
  public class ImagesStorageConfig
  {
    public static ImagesStorageConfig Default => new ImagesStorageConfig();

    /// <summary>
    /// Not written to JSON, so it must be set at runtime after loading.
    /// </summary>
    [JsonIgnore]
    public string ImageFolder { get; set; }

    /// <summary>Minimum size of the storage in giga-bytes, if the size of the storage is less, old images are deleted to setup the size.</summary>
    [JsonProperty]
    public decimal StorageMinSizeGB { get; set; } = 2;

    /// <summary>The amount of old images that must deleted to setup the size of the storage, if its size if less then <see cref="StorageMinSizeGB"/>.</summary>
    [JsonProperty]
    public int ShotsToDelete { get; set; } = 100;
  }
}
