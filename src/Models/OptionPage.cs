/*
 * Option page ids, numbered upward from 4000 in declaration order.
 */
namespace TownOfImpostors.Models
{
    public enum OptionPage
    {
        设置 = 4000,
        总览,
        额外,
        基本,
        警长,
        医生,
        小丑,
        特工,
        内鬼,
        侦探,
        管道工,
        纵火犯,
        线人,
        骗术师
    }
}
