// Stand-in for the NaughtyAttributes editor package: the scripts only name its namespace.
namespace NaughtyAttributes {
}
