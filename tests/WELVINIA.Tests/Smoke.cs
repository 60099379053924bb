using Xunit;
public class Smoke { [Fact] public void T() { Assert.Equal(2, 1 + 1); } }
