/// <summary>
/// Form and spawn numbers that an implementing type gets and sets.
/// </summary>
public interface IFormData
{
    int formID { get; set; }
    int spawnID { get; set; }
}
