namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
}
