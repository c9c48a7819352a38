/*
 * Declares the admin center client contract: disposable, an IApiClient, exposing JSON settings and
 * credentials plus one operations group per resource area such as users, roles, devices,
 * organizations, namespaces and configuration.
 */
namespace Valvilio.AdminCenter.Client
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Valvilio.BaseApiClient.Abstractions;
    using System;
    using System.Net.Http;

    public interface IAdminCenterClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Separate serializer and deserializer settings let outgoing and incoming JSON be
        /// configured independently of each other.
        /// </summary>
        JsonSerializerSettings SerializationSettings { get; }

        JsonSerializerSettings DeserializationSettings { get; }

        ServiceClientCredentials Credentials { get; }

        IAccessDeviceGroups AccessDeviceGroups { get; }

        IAccessDevices AccessDevices { get; }

        IAccessOrganizations AccessOrganizations { get; }

        ICloudTags CloudTags { get; }

        IConfig Config { get; }

        IDeviceGroups DeviceGroups { get; }

        IDevices Devices { get; }

        INamespaces Namespaces { get; }

        IOrganizations Organizations { get; }

        IPermissions Permissions { get; }

        IPublicConfig PublicConfig { get; }

        IRoles Roles { get; }

        ISeedOrganizations SeedOrganizations { get; }

        ISeedUsers SeedUsers { get; }

        IUsers Users { get; }
    }
}
