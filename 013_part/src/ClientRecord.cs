/*
 * A plain data holder pairing a numeric id and a token with an Anchor account.
 */
using System.Windows.Forms;

public class ClientRecord
{
    public int Id;
    public Anchor Account;
    public string Token;
}
