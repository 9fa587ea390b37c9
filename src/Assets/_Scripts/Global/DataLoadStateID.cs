public enum DataLoadStateID
{
    AllDataLoaded,
    MoreDataToLoad,
}
