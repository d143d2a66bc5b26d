// Stand-in for the DOTween plug-in: six scripts import its namespace and call nothing from it.
namespace DG.Tweening
{
}
