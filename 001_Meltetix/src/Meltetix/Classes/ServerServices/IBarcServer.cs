namespace Meltetix.Classes.ServerServices
{
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Barc.Classes.ServerServices.IBarcServer")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IBarcServer
    {
        [OperationContractAttribute(Action="http://tempuri.org/IBarcServer/SendJob", ReplyAction="http://tempuri.org/IBarcServer/SendJobResponse")]
        byte[]  SendJob(byte[] job);

        [OperationContractAttribute(Action="http://tempuri.org/IBarcServer/TestServer", ReplyAction="http://tempuri.org/IBarcServer/TestServerResponse")]
        string TestServer(string job);

        [OperationContractAttribute(Action="http://tempuri.org/IBarcServer/GetServerAppVersion", ReplyAction="http://tempuri.org/IBarcServer/GetServerAppVersionResponse")]
        string GetServerAppVersion();
    }
}
