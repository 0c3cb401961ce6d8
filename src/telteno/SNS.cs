/*
 * Social services numbered from 1, so None is 4, not zero.
 */
namespace telteno
{
    public enum SNS
    {
        Facebook = 1, GameCenter, GameAPI, None,
    }
}
