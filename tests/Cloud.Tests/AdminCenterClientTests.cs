/*
 * Starts a local AdminCenterServer on a free loopback port for each test and calls it through
 * clients made by one TransientApiClientFactory. xUnit builds the class again for each test and
 * calls Dispose afterwards, so no server state carries over from one test to the next. The tests
 * cover listing organizations, creating and finding namespaces, batch-created tags, and error
 * replies for a duplicate name and for an unknown token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AdminCenter.Server;
using Valvilio.AdminCenter.Client;
using Valvilio.AdminCenter.Client.Extensions;
using Valvilio.AdminCenter.Client.Models;
using Valvilio.BaseApiClient.Abstractions.Config;
using Valvilio.BaseApiClient.Autorest;
using Xunit;

namespace Cloud.Tests
{
    /// <summary>
    /// The AdminCenter calls the ValriTec plug-in makes, through TransientApiClientFactory, against the local server.
    /// </summary>
    public sealed class AdminCenterClientTests : IDisposable
    {
        /// <summary>
        /// The server is started with this token, and clients given any other token are refused.
        /// </summary>
        private const string Token = "test-token";

        private readonly AdminCenterServer m_Server;
        private readonly TransientApiClientFactory<IAdminCenterClient, AdminCenterClient> m_Factory;

        public AdminCenterClientTests()
        {
            // Binding to port 0 lets the system choose a free port, which is read and then
            // released for the server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_Server = new AdminCenterServer(port, Token);
            m_Server.Start();
            m_Factory = new TransientApiClientFactory<IAdminCenterClient, AdminCenterClient>(new ApiClientConfig { BaseUri = m_Server.BaseUri });
        }

        public void Dispose()
        {
            // The factory is disposed before the server it talks to.
            m_Factory.Dispose();
            m_Server.Dispose();
        }

        [Fact]
        public async Task Organizations_lists_those_the_token_may_access_from_every_client_of_the_factory()
        {
            // The first client is disposed before the second is made, so the test shows the
            // factory still serves clients after one is gone.
            using (var first = m_Factory.CreateWithExistingAuthentication(Token))
            {
                await first.Organizations.GetWithHttpMessagesAsync();
            }

            // This second client is the one whose reply is checked.
            using var client = m_Factory.CreateWithExistingAuthentication(Token);
            var response = await client.Organizations.GetWithHttpMessagesAsync();

            // The server lists exactly one organization for this token.
            Assert.Equal(new[] { "TelriRa Demo" }, response.Body.Success.Organizations.Select(o => o.Name));
        }

        [Fact]
        public async Task Created_namespace_is_found_by_organization_and_names()
        {
            using var client = m_Factory.CreateWithExistingAuthentication(Token);
            var organization = await OrganizationAsync(client);

            var created = await client.Namespaces.PostAsync(new NamespaceCreateRequest(new NamespaceCreateDto(organization, "Line 1")));
            await client.Namespaces.PostAsync(new NamespaceCreateRequest(new NamespaceCreateDto(organization, "Line 2")));
            var found = await client.Namespaces.Get1Async(organization, new[] { "line 1", "Line 3" });

            Assert.Equal(created.Success.NamespaceProperty.Id, Assert.Single(found.Success.Namespaces).Id);
        }

        [Fact]
        public async Task Batch_created_tags_are_listed_for_their_namespace()
        {
            using var client = m_Factory.CreateWithExistingAuthentication(Token);
            var created = await client.Namespaces.PostAsync(new NamespaceCreateRequest(new NamespaceCreateDto(await OrganizationAsync(client), "Hall")));
            var namespaceId = created.Success.NamespaceProperty.Id;
            // Both tags use the new namespace and the same other arguments, and differ only in
            // name.
            var tags = new[] { "Temperature", "Pressure" }.Select(name => new CloudTagCreateDto(namespaceId, 10, 1, 0.001, true, name, "Panel", new List<string>())).ToList();

            var batch = await client.CloudTags.CreateBatchWithHttpMessagesAsync(body: new CloudTagsCreateRequest(tags));
            var listed = await client.CloudTags.GetWithHttpMessagesAsync(namespaceId: namespaceId);

            // Ids are sorted before comparing because the listing order is not asserted.
            Assert.Equal(batch.Body.Success.CloudTags.Select(t => t.Id).OrderBy(id => id), listed.Body.Success.CloudTags.Select(t => t.Id).OrderBy(id => id));
        }

        [Fact]
        public async Task Error_reply_is_read_and_described()
        {
            using var client = m_Factory.CreateWithExistingAuthentication(Token);
            var organization = await OrganizationAsync(client);
            await client.Namespaces.PostAsync(new NamespaceCreateRequest(new NamespaceCreateDto(organization, "Hall")));

            // "HALL" clashes with "Hall" despite case.
            var reply = await client.Namespaces.PostAsync(new NamespaceCreateRequest(new NamespaceCreateDto(organization, "HALL")));

            // A failure arrives as a reply with Errors and no Success, not as an exception.
            Assert.Null(reply.Success);
            // DescribeError writes the code, the field and each argument as name = value.
            Assert.Equal("Code: NamespaceAlreadyExists, Field: name, Args: name = HALL", reply.Errors.DescribeError());
        }

        [Fact]
        public async Task Unknown_token_is_refused_with_the_servers_error_reply()
        {
            using var client = m_Factory.CreateWithExistingAuthentication("other-token");

            // The 401 response does not throw here, and its body is still read.
            var response = await client.Organizations.GetWithHttpMessagesAsync();

            Assert.Equal(HttpStatusCode.Unauthorized, response.Response.StatusCode);
            Assert.Equal("Unauthorized", Assert.Single(response.Body.Errors).Code);
        }

        private static async Task<Guid> OrganizationAsync(IAdminCenterClient client)
        {
            // Single makes any caller fail unless exactly one organization is listed.
            return (await client.Organizations.GetWithHttpMessagesAsync()).Body.Success.Organizations.Single().Id;
        }
    }
}
