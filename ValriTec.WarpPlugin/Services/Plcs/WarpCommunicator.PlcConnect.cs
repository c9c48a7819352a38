namespace ValriTec.WarpPlugin.Services.Plcs;

public partial class WarpCommunicator
{
}
