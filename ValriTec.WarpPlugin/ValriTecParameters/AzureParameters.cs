/*
 * This is a serializable settings holder implementing IValriTecParameters, with SSO configuration,
 * a type string and two endpoint URIs, and no logic.
 */
using System;
using TelriRa.ValriTec.WarpPlugin.Core.Api.Authentication;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters
{
    [Serializable]
    internal sealed class AzureParameters : IValriTecParameters
    {
        public SsoConfig SsoConfig { get; set; }
        public string Type { get; set; }
        public Uri BaseUri { get; set; }
        public Uri ApiUri { get; set; }
    }
}
