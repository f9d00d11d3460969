/*
 * Checks that SaveHandler keeps values apart by temp flag and save slot, and how the delete calls
 * clear them.
 */
using Xunit;

public class SaveRulesTests
{
    [Fact]
    public void SaveHandler_TempTablesPerSlotAndDeletesDropPending()
    {
        World.Start();
        var sh = World.Resolve<SaveHandler>();
        // All four share ID x and differ only in temp flag and slot, so any mix-up between tables
        // shows in Read.
        SQLIdHolder Id(bool temp, int slot) => GameHost.Asset<SQLIdHolder>("x", h => (h.ID, h.IsTemp, h.SaveSlotId) = ("x", temp, slot));
        var ids = new[] { Id(false, 1), Id(true, 1), Id(true, 2), Id(true, -1) };
        int[] Read() => System.Array.ConvertAll(ids, id => sh.GetValue(id, 0));
        for (int i = 0; i < ids.Length; i++) sh.SetValue(ids[i], i + 1, true);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Read());

        sh.SetValue(ids[1], 9);
        sh.SetValue(ids[2], 9);
        Assert.Equal(new[] { 1, 9, 9, 4 }, Read());
        sh.DeleteTempDataTable(1);
        // Only slot 1's temp value drops to the default 0; slot 2 keeps 9.
        Assert.Equal(new[] { 1, 0, 9, 4 }, Read());
        sh.DeleteAllTempDataTable();
        sh.ApplyChangesToDatabase();
        Assert.Equal(new[] { 1, 0, 0, 0 }, Read());

        sh.SetValue(ids[1], 5, true);
        sh.SetValue(ids[0], 9);
        // Also drops the 9 set on ids[0] but not yet applied, so every value reads 0.
        sh.DeleteAllDataTable();
        sh.ApplyChangesToDatabase();
        Assert.Equal(new[] { 0, 0, 0, 0 }, Read());
    }
}
