using Com.Google.Android.Exoplayer2.Upstream;

namespace lorveRix.Droid.Common
{
    /// <summary>
    /// Hands out the one data source it was given, such as a byte array source holding a lesson.
    /// </summary>
    public class DataSourceFactory : Java.Lang.Object, IDataSourceFactory
    {
        private readonly IDataSource _dataSource;

        public DataSourceFactory(IDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public IDataSource CreateDataSource()
        {
            return _dataSource;
        }
    }
}
