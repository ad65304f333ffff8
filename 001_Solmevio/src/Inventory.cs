/*
 * Maps one inventory row (player, item, type, quantity) onto typed properties stored through the
 * base class. Defaults blank the text columns and zero the counters. Before insert, sid is rebuilt
 * from player_id and item.
 */
using Solmevio.Persistency;

public class Inventory : OktModelBase
{
    public Inventory()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "inventory";

		m_vFields = new string[]{
			"id",
			"player_id",
			"item",
			"item_type",
			"quantity",
			"hash",
            "changed",
			"sid"
		};
	}

	public long id
	{
		get
		{
			return GetLong("id");
		}
		set
		{
			SetData("id", value.ToString());
		}
	}

	public long player_id
	{
		get
		{
			return GetLong("player_id");
		}
		set
		{
			SetData("player_id", value.ToString());
		}
	}
	
	public string item
	{
		get
		{
			return GetString("item");
		}
		set
		{
			SetData("item", value.ToString());
		}
	}
	
	public string item_type
	{
		get
		{
			return GetString("item_type");
		}
		set
		{
			SetData("item_type", value.ToString());
		}
	}
	
	public int quantity
	{
		get
		{
			return GetInt("quantity");
		}
		set
		{
			SetData("quantity", value.ToString());
		}
	}
	
	public string hash
	{
		get
		{
			return GetString("hash");
		}
		set
		{
			SetData("hash", value.ToString());
		}
	}
	
	public int changed
	{
		get
		{
			return GetInt("changed");
		}
		set
		{
			SetData("changed", value.ToString());
		}
	}
	
	public string sid
	{
		get
		{
			return GetString("sid");
		}
		set
		{
			SetData("sid", value.ToString());
		}
	}

    /// <summary>
    /// Base defaults are applied first, and the assignments below then override them.
    /// </summary>
    public override void LoadDefaultData()
    {
        base.LoadDefaultData();

        item = string.Empty;
        item_type = string.Empty;
        quantity = 0;
        changed = 0;
        sid = string.Empty;
    }

    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
        // Concatenates player_id and item with no separator, so player 12 with item "gem" gives
        // "12gem". Both values must be set before the insert, or the id part comes out as whatever
        // GetLong returns for an unset column.
        sid = player_id + string.Empty + item;
    }
}
