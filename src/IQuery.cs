// Contract for a query object
public interface IQuery<T>
{
    // Parse the response data
    T ParseData(object data);

    // Return Raw JSON
    string GetRawJSON { get; }
}
