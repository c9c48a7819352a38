/*
 * WCF service contract for reading data sources in batches, getting their total count, and sending
 * a cloud configuration.
 */
using System.ServiceModel;

namespace Valvilio.IXExtension.CloudConfigurationContract
{
    [ServiceContract]
    public interface ICloudConfigurationService
    {
        [OperationContract]
        DataSourceDto[] GetDataSources(int batchNumber, int batchSize);

        [OperationContract]
        int GetNumberOfDataSources();

        [OperationContract]
        void SetCloudConfiguration(CloudConfigurationDto cloudConfiguration);
    }
}
