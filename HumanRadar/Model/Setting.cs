/*
 * Key–value row; the unique Key lets SaveSetting update rather than add a duplicate.
 */
using SQLite;
using System;

namespace HumanRadar.Model
{
    [Table("Setting")]
    public class Setting
    {
        [PrimaryKey, AutoIncrement]
        public Int64 Id { get; set; }
        [Unique]
        public String Key { get; set; }
        public String Value { get; set; }
    }
}
