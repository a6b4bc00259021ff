/*
 * Tests the face client (device) endpoints end to end: create, update, get, paging, delete,
 * create-or-update, filters by module and by group, and binding a device to a bind id under a
 * module. The helpers post JSON bodies and read JSON back. Binding goes through query parameters,
 * and the by-bind-id and unbind-list endpoints read the result of a bind. Every test starts from
 * an empty database, so the counts and single-item checks only see the devices that test creates.
 */
using System;
using System.Net;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.Face.Clients.Dtos;

namespace Zalvotia.Ics.Face.Tests;

public class FaceClientTests : FaceApiTest
{
    private const string Url = "/api/ics/face/clients/client";
    /// <summary>
    /// Static, so every test in the class uses the same group id for the whole run.
    /// </summary>
    private static readonly Guid Group = Guid.NewGuid();
    /// <summary>
    /// The name is built from the device number, for example "D1" gives "门口D1".
    /// </summary>
    private async Task<FaceClientDto> CreateAsync(string deviceNo, string moduleCode = "gate", Guid? groupId = null)
    {
        var response = await Client.PostAsJsonAsync(Url,
            new CreateUpdateFaceClientDto { Name = "门口" + deviceNo, DeviceNo = deviceNo, ModuleCode = moduleCode, GroupId = groupId });
        // Fails the test here on a non-success status instead of later at deserialization.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<FaceClientDto>();
    }

    private Task<FaceClientDto> GetAsync(Guid id) => Client.GetFromJsonAsync<FaceClientDto>($"{Url}/{id}");

    /// <summary>
    /// The query is either empty or "faceClientId=...&amp;"; its trailing ampersand joins it to the
    /// fixed parameters, and an empty query sends no device id. The module is always door.
    /// </summary>
    private Task BindAsync(string query, Guid bindId) =>
        Client.PostAsync($"{Url}/bind?{query}moduleCode=door&bindId={bindId}", null);

    [Fact]
    public async Task Create_reads_the_json_body()
    {
        var created = await CreateAsync("D1", groupId: Group);

        // The id is assigned by the server, not sent by the client.
        Assert.NotEqual(Guid.Empty, created.Id);
        Assert.Equal(("门口D1", "gate", Group), (created.Name, created.ModuleCode, created.GroupId));
    }

    [Fact]
    public async Task Update_changes_the_device()
    {
        var created = await CreateAsync("D1");

        // The update body leaves GroupId unset; only the name and device number are checked
        // afterwards.
        var response = await Client.PutAsJsonAsync($"{Url}/{created.Id}",
            new CreateUpdateFaceClientDto { Name = "大门", DeviceNo = "D2", ModuleCode = "gate" });

        response.EnsureSuccessStatusCode();
        var updated = await GetAsync(created.Id);
        Assert.Equal(("大门", "D2"), (updated.Name, updated.DeviceNo));
    }

    [Fact]
    public async Task Get_finds_the_device_by_id()
    {
        var created = await CreateAsync("D1");

        Assert.Equal("D1", (await GetAsync(created.Id)).DeviceNo);
    }

    [Fact]
    public async Task Page_gives_the_total_and_one_page()
    {
        await CreateAsync("D1");
        await CreateAsync("D2");
        await CreateAsync("D3");

        // Three devices with two skipped and two taken leave one item, while the total still
        // counts all three.
        var page = await Client.GetFromJsonAsync<PagedResultDto<FaceClientDto>>($"{Url}?SkipCount=2&MaxResultCount=2");

        Assert.Equal(3, page.TotalCount);
        Assert.Single(page.Items);
    }

    [Fact]
    public async Task Delete_removes_the_device()
    {
        var created = await CreateAsync("D1");

        (await Client.DeleteAsync($"{Url}/{created.Id}")).EnsureSuccessStatusCode();

        // A missing device is expected as 204 No Content, not 404.
        Assert.Equal(HttpStatusCode.NoContent, (await Client.GetAsync($"{Url}/{created.Id}")).StatusCode);
    }

    [Fact]
    public async Task CreateOrUpdate_matches_on_device_number()
    {
        var created = await CreateAsync("D1");

        // D1 already exists, so this call updates it; D9 does not, so the next call creates a new
        // device.
        var response = await Client.PostAsJsonAsync($"{Url}/or-update",
            new CreateUpdateFaceClientDto { Name = "后门", DeviceNo = "D1", ModuleCode = "gate" });
        var added = await (await Client.PostAsJsonAsync($"{Url}/or-update",
            new CreateUpdateFaceClientDto { Name = "侧门", DeviceNo = "D9", ModuleCode = "gate" })).Content.ReadFromJsonAsync<FaceClientDto>();

        Assert.Equal(created.Id, (await response.Content.ReadFromJsonAsync<FaceClientDto>()).Id);
        Assert.Equal("后门", (await GetAsync(created.Id)).Name);
        Assert.NotEqual(created.Id, added.Id);
    }

    [Fact]
    public async Task List_gives_a_modules_devices()
    {
        await CreateAsync("D1", "gate");
        await CreateAsync("D2", "canteen");

        // Only the device registered under the canteen module should come back.
        var list = await Client.GetFromJsonAsync<ListResultDto<FaceClientDto>>($"{Url}/list?moduleCode=canteen");

        Assert.Equal("D2", Assert.Single(list.Items).DeviceNo);
    }

    [Fact]
    public async Task GroupList_gives_a_groups_devices()
    {
        await CreateAsync("D1", groupId: Group);
        await CreateAsync("D2", groupId: Guid.NewGuid());

        var list = await Client.GetFromJsonAsync<ListResultDto<FaceClientDto>>($"{Url}/group-list?groupId={Group}");

        // The device in the other, random group is left out.
        Assert.Equal("D1", Assert.Single(list.Items).DeviceNo);
    }

    [Fact]
    public async Task Bind_sets_the_bound_device_under_the_module()
    {
        var created = await CreateAsync("D1");
        var bindId = Guid.NewGuid();

        // The device was created under gate, and binding moves it under door.
        await BindAsync($"faceClientId={created.Id}&", bindId);

        var bound = await Client.GetFromJsonAsync<FaceClientDto>($"{Url}/by-bind-id/{bindId}");
        Assert.Equal((created.Id, "door"), (bound.Id, bound.ModuleCode));
    }

    [Fact]
    public async Task Bind_frees_the_device_that_held_the_bind_id_and_without_a_device_only_unbinds()
    {
        var first = await CreateAsync("D1");
        var second = await CreateAsync("D2");
        var bindId = Guid.NewGuid();
        await BindAsync($"faceClientId={first.Id}&", bindId);

        // Binding the same bind id to a second device clears it from the first, so only one device
        // holds a bind id at a time.
        await BindAsync($"faceClientId={second.Id}&", bindId);
        Assert.Null((await GetAsync(first.Id)).BindId);
        Assert.Equal(bindId, (await GetAsync(second.Id)).BindId);

        // With no device id, the call only clears the current holder.
        await BindAsync("", bindId);
        Assert.Null((await GetAsync(second.Id)).BindId);
        // Once nothing holds the bind id, the lookup returns 204 No Content.
        Assert.Equal(HttpStatusCode.NoContent, (await Client.GetAsync($"{Url}/by-bind-id/{bindId}")).StatusCode);
    }

    [Fact]
    public async Task UnbindList_gives_free_devices_and_the_one_bound_to_the_bind_id()
    {
        var mine = await CreateAsync("D1");
        var other = await CreateAsync("D2");
        var free = await CreateAsync("D3");
        var bindId = Guid.NewGuid();
        await BindAsync($"faceClientId={mine.Id}&", bindId);
        // This device is bound to a different bind id, so it must not be listed.
        await BindAsync($"faceClientId={other.Id}&", Guid.NewGuid());

        var list = await Client.GetFromJsonAsync<ListResultDto<FaceClientDto>>($"{Url}/unbind-list/{bindId}");

        // Both sides are sorted, because the order the endpoint returns is not part of the check.
        Assert.Equal(new[] { mine.Id, free.Id }.Order(), list.Items.Select(x => x.Id).Order());
    }
}
