namespace PriroTia.Chorus.InteroperationBaseline
{
}
