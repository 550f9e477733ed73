namespace AppHost
{
    public delegate void __n3641184fedf08ab9ef04ae51();
}
